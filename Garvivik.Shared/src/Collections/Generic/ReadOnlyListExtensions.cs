/*
 * Extension that returns its source unchanged, typed as IReadOnlyList, with no copy.
 */
using System.Collections.Generic;

namespace Garvivik.Shared.Collections.Generic
{
	public static class ReadOnlyListExtensions
	{
		public static IReadOnlyList<T> AsReadOnlyList<T>(this IReadOnlyList<T> source)
		{
			return source;
		}
	}
}
