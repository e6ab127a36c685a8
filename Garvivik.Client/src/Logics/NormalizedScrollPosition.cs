/*
 * Wraps a float scroll position without clamping it; Zero and One are ready-made values and
 * Invalid holds NaN.
 */
using System;

namespace Garvivik.Client.Logics
{
    public readonly struct NormalizedScrollPosition : IEquatable<NormalizedScrollPosition>
    {
        public static NormalizedScrollPosition Invalid = new NormalizedScrollPosition(float.NaN);
        public static NormalizedScrollPosition Zero = new NormalizedScrollPosition(0);
        public static NormalizedScrollPosition One = new NormalizedScrollPosition(1);

        public float Value { get; }

        public NormalizedScrollPosition(float value)
        {
            Value = value;
        }

        public static int operator *(int left, NormalizedScrollPosition right)
        {
            // Scales an integer and truncates toward zero: 250 * 0.5 gives 125, and 5 * 0.3 gives
            // 1.
            return (int)(left * right.Value);
        }

        public static bool operator ==(NormalizedScrollPosition left, NormalizedScrollPosition right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(NormalizedScrollPosition left, NormalizedScrollPosition right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// float.Equals treats NaN as equal to NaN, so Invalid == Invalid is true even though NaN
        /// == NaN is false on raw floats.
        /// </summary>
        public bool Equals(NormalizedScrollPosition other)
        {
            return Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            return obj is NormalizedScrollPosition other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            // Formats with four decimals in the current culture, e.g. 0.5 becomes 0.5000 where the
            // separator is a dot.
            return Value.ToString("N4");
        }
    }
}
