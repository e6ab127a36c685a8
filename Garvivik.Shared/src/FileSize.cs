/*
 * Wraps a byte count as a long. Equality, ordering and hashing all use that raw value.
 */
using System;

namespace Garvivik.Shared
{
    public readonly struct FileSize : IEquatable<FileSize>, IComparable<FileSize>
    {
        private readonly long _value;

        public FileSize(long value)
        {
            _value = value;
        }

        public static long GetRawValue(FileSize fileSize) => fileSize._value;

        public long GetRawValue() => _value;

        public bool Equals(FileSize other) => _value == other._value;

        public int CompareTo(FileSize other) => _value.CompareTo(other._value);

        /// <summary>
        /// Anything that is not a boxed FileSize, null included, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
            => obj is null ? false : (obj is FileSize fileSize ? Equals(fileSize) : false);

        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>
        /// Prints the raw count with a "byte" suffix, for example "2048byte".
        /// </summary>
        public override string ToString() => $"{_value}byte";

        public static readonly FileSize Zero = new FileSize(0);
    }
}
