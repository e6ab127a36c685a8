/*
 * Lookup that keeps each key's items in its own list inside a dictionary; ILookup members are
 * implemented explicitly, and Grouping pairs a key with its item list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Shared.Collections.Generic
{
	public partial class MutableLookup<TKey, TItem> : ILookup<TKey, TItem>
	{
		private readonly IEqualityComparer<TKey> _keyComparer;
		private readonly Dictionary<TKey, List<TItem>> _items;

		int ILookup<TKey, TItem>.Count => Keys.Count;

		bool ILookup<TKey, TItem>.Contains(TKey key)
		{
			// A key whose list exists but is empty counts as absent, so this is not plain
			// dictionary membership.
			return _items.TryGetValue(key, out var existing) && existing.Count > 0;
		}

		public readonly partial struct Grouping : IGrouping<TKey, TItem>, ICollection<TItem>, IReadOnlyCollection<TItem>
		{
			public TKey Key { get; }

			public List<TItem> Items { get; }
		}
	}
}
