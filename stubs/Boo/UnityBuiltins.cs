// Stand-in for the UnityScript runtime (UnityScript.Lang.dll), not the original: only the builtin
// that compiled UnityScript calls. There is deliberately no UnityScript.Lang.Array: with
// `using UnityScript.Lang;` it would make `Array` ambiguous with System.Array in src.
using System.Globalization;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		/// <summary>UnityScript's parseInt(String): the decimal integer the text holds.</summary>
		public static int parseInt(string value)
		{
			return int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}
	}
}
