#nullable enable
using System;

namespace Garvivik.Shared
{
    /// <summary>
    /// Restricts ids to value types implementing IObjectId.
    /// </summary>
    public interface IIdentifiable<TId> where TId : struct, IObjectId
    {
        TId ObjectId { get; }
    }

    /// <summary>
    /// Marks a typed id, whatever raw value it wraps.
    /// </summary>
    public interface IObjectId
    {
    }

    /// <summary>
    /// Exposes the raw value behind a typed id.
    /// </summary>
    public interface IObjectId<out TValue> : IObjectId
        where TValue : struct, IComparable<TValue>, IEquatable<TValue>
    {
        TValue UnsafeGetValue();
    }

    public static class ObjectIdExtensions
    {
        /// <summary>
        /// The instance call form, id.UnsafeGetValue(), for any typed id; the ids themselves
        /// carry only the static form and the explicit interface member.
        /// </summary>
        public static TValue UnsafeGetValue<TValue>(this IObjectId<TValue> id)
            where TValue : struct, IComparable<TValue>, IEquatable<TValue>
            => id.UnsafeGetValue();
    }
}
