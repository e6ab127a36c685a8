/*
 * Turns two delegates into an equality comparer: GetHashCode calls the hash delegate, and Equals
 * calls the equality delegate when one was supplied, otherwise comparing hash codes.
 */
using System;

namespace Garvivik.Shared.Collections.Generic
{
    /// <summary>
    /// <see cref="System.Collections.Generic.IEqualityComparer{T}"/> built from <see cref="Func{T0,T1,TResult}"/> and <see cref="Func{T,TResult}"/> callbacks.
    /// </summary>
    public class AdHocEqualityComparer<T> : System.Collections.Generic.EqualityComparer<T>
    {
        public AdHocEqualityComparer(Func<T, T, bool> equalsCore, Func<T, int> getHashCodeCore)
        {
            EqualsCore = equalsCore;
            GetHashCodeCore = getHashCodeCore;
        }

        public Func<T, T, bool> EqualsCore { get; }

        public Func<T, int> GetHashCodeCore { get; }

        /// <inheritdoc />
        public override bool Equals(T x, T y)
        {
            // With a null EqualsCore, any two values whose hash delegate returns the same number,
            // such as 7 and 7, count as equal.
            return EqualsCore?.Invoke(x, y) ?? GetHashCode(x) == GetHashCode(y);
        }

        /// <inheritdoc />
        public override int GetHashCode(T obj)
        {
            return GetHashCodeCore(obj);
        }
    }
}
