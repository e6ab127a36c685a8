/*
 * Implements the same keyed list lookup but keeps no key whose list is empty. The constructor
 * drops empty lists from a supplied SortedList, and the indexer never adds a key. Every removal
 * path that empties a list hands over to Remove(key) instead of raising an item event. Clear
 * likewise delegates to Remove(key). MoveAt drops an emptied source key only after its move event
 * has been raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains
{
	public class IndexedLookupWithoutEmptyKey<TKey, TItem> : IndexedLookupBase<TKey, TItem>
	{
		public IndexedLookupWithoutEmptyKey([CanBeNull] IComparer<TKey> keyComparer = null) : base(keyComparer)
		{
		}

		public IndexedLookupWithoutEmptyKey([NotNull] SortedList<TKey, List<TItem>> dictionary) 
				: base(
						dictionary.Where(x => x.Value.Count > 0).ToSortedList(x => x.Key, x => x.Value, dictionary.Comparer)
				)
		{
		}
		
		
		/// <summary>
		/// A missing key yields a Grouping over a new empty list that is not stored in Items.
		/// </summary>
		public override Grouping this[TKey key] => new Grouping(this, key, Items.TryGetValue(key, out var value) ? value : new List<TItem>());
		
		
		public override bool Remove(TKey key, TItem item)
		{
			if (!Items.TryGetValue(key, out var list)) return false;
			
			var index = list.IndexOf(item);
			if (index == -1) return false;
			list.RemoveAt(index);
			// The method returns true here too, even though the whole key is removed instead of an
			// item event being raised.
			if (list.Count == 0)
			{
				Remove(key);
				return true;
			}
			NotifyChanged(
				new IndexedLookupRemoveItemsEvent<TKey, TItem>(
					WithIndex(key),
					new IndexedLookupItemArgs<TItem>(item, index)
				)
			);
			return true;
		}

		public override void RemoveAt(TKey key, int index)
		{
			if (!Items.TryGetValue(key, out var list)) throw new KeyNotFoundException();
			var item = list[index];
			list.RemoveAt(index);
			if (list.Count == 0)
			{
				Remove(key);
				return;
			}
			NotifyChanged(
				new IndexedLookupRemoveItemsEvent<TKey, TItem>(
					WithIndex(key),
					new IndexedLookupItemArgs<TItem>(item, index)
				)
			);
		}

		public override void RemoveRange(TKey key, int index, int count)
		{
			if (!Items.TryGetValue(key, out var list)) throw new KeyNotFoundException();
			var ki = WithIndex(key);
			var items = list
					.Skip(index)
					.Take(count)
					.Select((x, i) => new IndexedLookupItemArgs<TItem>(x, index + i))
					.ToArray();

			list.RemoveRange(index, count);

			// If the range leaves the list empty, the key is removed and the captured item args
			// are not reported.
			if (list.Count == 0)
			{
				Remove(key);
				return;
			}
			
			NotifyChanged(
				new IndexedLookupRemoveItemsEvent<TKey, TItem>(
					ki, 
					items
				)
			);
		}

		public override void MoveAt(TKey currentKey, int currentIndex, TKey newKey, int newIndex)
		{
			if (EqualityComparer<TKey>.Default.Equals(currentKey, newKey) && currentIndex == newIndex)
				throw new ArgumentException($"Cannot move to same index `{currentIndex}`");

			if (!Items.TryGetValue(currentKey, out var currentList)) throw new KeyNotFoundException();
			var newList = GetOrAddList(newKey);
			
			var item = currentList[currentIndex];
			currentList.RemoveAt(currentIndex);
			newList.Insert(newIndex, item);
			NotifyChanged(
				new IndexedLookupMoveItemEvent<TKey, TItem>(
					item, 
					WithIndex(newKey),
					newIndex, 
					WithIndex(currentKey),
					currentIndex
				)
			);
			
			// This check comes after the event, so the move is reported while the source key is
			// still in Items, and only then is the key dropped.
			if (currentList.Count == 0)
				Remove(currentKey);
		}

		protected override void Clear(TKey key) => Remove(key);


		protected override IndexedLookupBase<TKey, TItem> CreateNewInstance(IComparer<TKey> keyComparer) => new IndexedLookupWithoutEmptyKey<TKey, TItem>(keyComparer);
		
	}
}
