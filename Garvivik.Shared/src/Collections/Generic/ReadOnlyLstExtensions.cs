using System.Collections.Generic;

namespace Garvivik.Shared.Collections.Generic
{
    /// <summary>
    /// AsReadOnly returns the same instance. Callers can still cast it back and mutate it, and
    /// changes to the list remain visible through it.
    /// </summary>
    public static class ReadOnlyLstExtensions
    {
        /// <summary>
        /// Returns the list itself, typed as a read-only list.
        /// </summary>
        /// <typeparam name="T">The list element type.</typeparam>
        /// <param name="list">The list.</param>
        /// <returns>The same list.</returns>
        public static IReadOnlyList<T> AsReadOnly<T>(this IReadOnlyList<T> list) => list;
    }
}
