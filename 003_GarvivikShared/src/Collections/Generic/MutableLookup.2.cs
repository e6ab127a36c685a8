using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Shared.Collections.Generic
{
	/// <summary>
	/// Key-to-many lookup that can be changed after it is built; a key whose list is empty counts
	/// as absent for enumeration, Count and Contains.
	/// </summary>
	public class MutableLookup<TKey, TItem> : ILookup<TKey, TItem>
	{
		private readonly IEqualityComparer<TKey> _keyComparer;
		private readonly Dictionary<TKey, List<TItem>> _items;

		public MutableLookup(IEqualityComparer<TKey> comparer = null) : this(null, comparer)
		{
		}

		public MutableLookup(ILookup<TKey, TItem> other, IEqualityComparer<TKey> comparer = null)
		{
			_keyComparer = comparer ?? EqualityComparer<TKey>.Default;
			if (other != null)
			{
				// Each group is copied into a new list, so later edits never reach the source
				// lookup.
				_items = new Dictionary<TKey, List<TItem>>(
					other.ToDictionary(g => g.Key, g => new List<TItem>(g)), comparer);
			}
			else
			{
				_items = new Dictionary<TKey, List<TItem>>(comparer);
			}
		}

		public IEnumerator<IGrouping<TKey, TItem>> GetEnumerator()
		{
			foreach (var item in _items)
			{
				// Empty lists are left behind by the public indexer, so they are skipped here.
				if (item.Value.Any())
				{
					yield return new Grouping(item.Key, item.Value);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Reading an unknown key adds an empty list for it, so even a plain read changes the
		/// dictionary.
		/// </summary>
		public Grouping this[TKey index]
		{
			get
			{
				return _items.TryGetValue(index, out var item) ? new Grouping(index, item) : new Grouping(index, AddNewList(index));
			}
		}

		IEnumerable<TItem> ILookup<TKey, TItem>.this[TKey index]
		{
			get
			{
				// Unlike the public indexer, this read adds nothing for a missing key.
				if (!_items.TryGetValue(index, out var item))
				{
					return Enumerable.Empty<TItem>();
				}
				IEnumerable<TItem> query = item;
				return query;
			}
		}

		int ILookup<TKey, TItem>.Count => Keys.Count;

		bool ILookup<TKey, TItem>.Contains(TKey key)
		{
			return _items.TryGetValue(key, out var existing) && existing.Count > 0;
		}

		/// <summary>
		/// Goes through the indexer, but every key here already exists, so nothing is added; the
		/// result is a snapshot array.
		/// </summary>
		public ICollection<TKey> Keys => _items.Keys.Where(x => this[x].Any()).ToArray();

		public bool Contains(TKey key, TItem element)
		{
			return _items.TryGetValue(key, out var existing) && existing.Contains(element);
		}

		public void Add(TKey key, TItem element)
		{
			// The indexer creates the list on first use, so Add needs no check for the key.
			this[key].Items.Add(element);
		}

		public bool Remove(TKey key)
		{
			return _items.Remove(key);
		}

		public bool Remove(TKey key, TItem element)
		{
			var exists = _items.TryGetValue(key, out var existing) && existing.Remove(element);
			// A key is dropped once its last element goes, keeping the dictionary free of empty
			// lists from this path.
			if (exists && existing.Count == 0)
			{
				Remove(key);
			}
			return exists;
		}

		public void Clear()
		{
			_items.Clear();
		}

		private List<TItem> AddNewList(TKey key)
		{
			var list = new List<TItem>();
			_items.Add(key, list);
			return list;
		}

		/// <summary>
		/// Struct view over the stored list; edits through Items or Add change the lookup itself.
		/// </summary>
		public struct Grouping : IGrouping<TKey, TItem>, ICollection<TItem>, IReadOnlyCollection<TItem>
		{
			public TKey Key { get; }

			public List<TItem> Items { get; }

			public Grouping(TKey key, List<TItem> items)
			{
				Key = key;
				Items = items;
			}

			public List<TItem>.Enumerator GetEnumerator() => Items.GetEnumerator();

			IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator() => GetEnumerator();

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

			public void Add(TItem item) => Items.Add(item);

			public void Clear() => Items.Clear();

			public bool Contains(TItem item) => Items.Contains(item);

			public void CopyTo(TItem[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);

			public bool Remove(TItem item) => Items.Remove(item);

			public int Count => Items.Count;

			bool ICollection<TItem>.IsReadOnly => false;
		}
	}
}
