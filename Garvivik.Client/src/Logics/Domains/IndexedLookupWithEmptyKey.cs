/*
 * Implements a keyed lookup of ordered lists in which a key may stay present with an empty list.
 * Each mutator finds the key's list in Items and changes it in place. It then reports the change
 * through NotifyChanged, passing the key's WithIndex value and the affected item positions. The
 * indexer and the target side of a move both go through GetOrAddList. Clear empties a list without
 * dropping its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains
{
	public class IndexedLookupWithEmptyKey<TKey, TItem> : IndexedLookupBase<TKey, TItem>
	{
		public IndexedLookupWithEmptyKey([CanBeNull] IComparer<TKey> keyComparer = null) : base(keyComparer)
		{
		}

		public IndexedLookupWithEmptyKey([NotNull] SortedList<TKey, List<TItem>> dictionary) : base(dictionary)
		{
		}
		
		
		public override Grouping this[TKey key] => new Grouping(this, key, GetOrAddList(key));
		
		
		public override bool Remove(TKey key, TItem item)
		{
			if (!Items.TryGetValue(key, out var list)) return false;
			var index = list.IndexOf(item);
			if (index == -1) return false;
			// Unlike RemoveAt, this path leaves an emptied list in place and still raises the
			// item-removal event.
			list.RemoveAt(index);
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
			// The item is read before removal, so the event can carry the removed value and its
			// former position.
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
			// Items are captured before removal with their original positions, so index 2 and
			// count 3 give args at 2, 3 and 4.
			var items = list
					.Skip(index)
					.Take(count)
					.Select((x, i) => new IndexedLookupItemArgs<TItem>(x, index + i))
					.ToArray();

			// List.RemoveRange throws if the range runs past the end, and then no event is raised.
			list.RemoveRange(index, count);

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
			
			// Removal happens before insertion, so for the same key newIndex counts in the
			// shortened list, and moving [a,b,c] from 0 to 2 gives [b,c,a].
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

		}

		protected override void Clear(TKey key)
		{
			if (!Items.TryGetValue(key, out var list)) return;
			var ki = WithIndex(key);
			// The key stays in Items, and one reset event covers all the cleared items.
			list.Clear();
			NotifyChanged(new IndexedLookupResetItemsEvent<TKey, TItem>(ki));
		}
		

		protected override IndexedLookupBase<TKey, TItem> CreateNewInstance(IComparer<TKey> keyComparer) => new IndexedLookupWithEmptyKey<TKey, TItem>(keyComparer);
		
	}
}
