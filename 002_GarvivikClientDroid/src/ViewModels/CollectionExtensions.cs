using System.Collections.Generic;

namespace Garvivik.Client.Droid.ViewModels
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, in order, to any collection (the editors hand out their
        /// attachment lists as IList).
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
