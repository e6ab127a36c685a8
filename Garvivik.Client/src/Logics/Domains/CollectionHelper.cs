using System.Collections.Generic;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains
{
    public static class CollectionHelper
    {
        /// <summary>
        /// Appends the items in order, as List.AddRange does, to a collection typed only as an
        /// interface (the editors' attachment lists are IList).
        /// </summary>
        public static void AddRange<T>([NotNull] this ICollection<T> collection, [NotNull] IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
