/*
 * Holds a stamp position as two float coordinates with value equality. The constructor stores x
 * and y as given, without checking the 0 to 1 range from the remarks.
 */
using System;

namespace Garvivik.Shared
{
    /// <summary>
    /// 印影位置座標。
    /// </summary>
    /// <remarks>
    /// x座標、y座標は0-1の間の数値を想定している。左上角が(0,0)になる。
    /// </remarks>
    public readonly struct StampPosition : IEquatable<StampPosition>
    {
        public float X { get; }

        public float Y { get; }

        public StampPosition(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(StampPosition left, StampPosition right) => left.Equals(right);

        public static bool operator !=(StampPosition left, StampPosition right) => !(left == right);

        public bool Equals(StampPosition other) => X.Equals(other.X) && Y.Equals(other.Y);

        public override bool Equals(object obj) => obj is StampPosition position && Equals(position);

        /// <summary>
        /// Multiplying X's hash by 397 before the XOR keeps swapped coordinates, such as (0.2, 0.5)
        /// and (0.5, 0.2), from getting the same hash, as they would with a plain XOR.
        /// </summary>
        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();
    }
}
