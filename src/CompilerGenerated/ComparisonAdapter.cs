/*
 * Wraps a SubtitleComparer delegate in an object whose Invoke method lets it be passed where a
 * Comparison<Subtitle> is expected.
 */
using System;
using UnityEngine;

namespace CompilerGenerated
{
	[Serializable]
	sealed class ComparisonAdapter
	{
		protected SubtitleComparer comparer;
		public ComparisonAdapter (SubtitleComparer from) { this.comparer = from; }
		public int Invoke (Subtitle x, Subtitle y)
		{
			return comparer(x, y);
		}

		public static Comparison<Subtitle> Adapt (SubtitleComparer from)
		{
			return new Comparison<Subtitle>(new ComparisonAdapter(from).Invoke);
		}
	}

}
