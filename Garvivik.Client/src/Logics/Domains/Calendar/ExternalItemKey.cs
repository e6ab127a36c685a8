/*
 * Identifies an item from an external calendar by its calendar type plus a string identifier, with
 * equality, hashing and ordering so it can key dictionaries and sorted collections.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public readonly struct ExternalItemKey : IComparable<ExternalItemKey>, IEquatable<ExternalItemKey>
    {
        public ExternalCalendarType Type { get; }
        public string Identifier { get; }

        public ExternalItemKey(ExternalCalendarType type, string identifier)
        {
            Type = type;
            Identifier = identifier;
        }

        public static bool operator ==(ExternalItemKey left, ExternalItemKey right) => left.Equals(right);

        public static bool operator !=(ExternalItemKey left, ExternalItemKey right) => !left.Equals(right);

        public int CompareTo(ExternalItemKey other)
        {
            // Keys sort by Type first and then by ordinal Identifier order. For example, with
            // equal types, "B" (code 66) sorts before "a" (code 97).
            var rt = Type.CompareTo(other.Type);
            if (rt != 0) return rt;
            return string.Compare(Identifier, other.Identifier, StringComparison.Ordinal);
        }

        /// <summary>
        /// string.Equals here is an ordinal comparison, so equality agrees with CompareTo returning
        /// 0.
        /// </summary>
        public bool Equals(ExternalItemKey other) => Type == other.Type && string.Equals(Identifier, other.Identifier);

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return (obj is ExternalItemKey other) && Equals(other);
        }

        public override int GetHashCode() => ((int)Type * 397) ^ Identifier.GetHashCode();
    }
}
