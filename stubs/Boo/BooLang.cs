// Stand-in for the Boo standard library (Boo.Lang.dll), not the original: src only names the
// namespace in `using Boo.Lang;` and uses nothing from it, so it holds one empty marker type.
namespace Boo.Lang
{
	internal static class NamespaceMarker
	{
	}
}
