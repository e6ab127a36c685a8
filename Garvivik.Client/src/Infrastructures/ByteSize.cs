using System;
using Garvivik.Shared;

namespace Garvivik.Client.Infrastructures
{
    /// <summary>
    /// A size in bytes, shown in its largest whole unit (KB, MB, ...). The arithmetic and the
    /// formatting are those of the ByteSize package.
    /// </summary>
    public readonly struct ByteSize : IEquatable<ByteSize>, IComparable<ByteSize>
    {
        private readonly ByteSizeLib.ByteSize _value;

        private ByteSize(ByteSizeLib.ByteSize value) => _value = value;

        public ByteSize(long bytes) => _value = ByteSizeLib.ByteSize.FromBytes(bytes);

        public static ByteSize FromBytes(long bytes) => new ByteSize(bytes);

        public static ByteSize FromFileSize(FileSize fileSize) => new ByteSize(FileSize.GetRawValue(fileSize));

        public double Bytes => _value.Bytes;

        public string LargestWholeNumberSymbol => _value.LargestWholeNumberDecimalSymbol;

        public static ByteSize operator +(ByteSize left, ByteSize right) => new ByteSize(left._value + right._value);

        public static ByteSize operator -(ByteSize left, ByteSize right) => new ByteSize(left._value - right._value);

        public static bool operator <(ByteSize left, ByteSize right) => left._value < right._value;

        public static bool operator >(ByteSize left, ByteSize right) => left._value > right._value;

        public static bool operator <=(ByteSize left, ByteSize right) => left._value <= right._value;

        public static bool operator >=(ByteSize left, ByteSize right) => left._value >= right._value;

        public static bool operator ==(ByteSize left, ByteSize right) => left.Equals(right);

        public static bool operator !=(ByteSize left, ByteSize right) => !left.Equals(right);

        public bool Equals(ByteSize other) => _value.Equals(other._value);

        public override bool Equals(object obj) => obj is ByteSize other && Equals(other);

        public override int GetHashCode() => _value.GetHashCode();

        public int CompareTo(ByteSize other) => _value.CompareTo(other._value);

        /// <summary>
        /// The format may name a unit symbol, e.g. "0.0#MB"; without one the largest whole unit is
        /// used.
        /// </summary>
        public string ToString(string format) => _value.ToString(format);

        public override string ToString() => _value.ToString();
    }
}
