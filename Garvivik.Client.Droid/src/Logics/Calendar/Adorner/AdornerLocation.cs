/*
 * Immutable integer point with value equality. The adorner rectangle type tests containment
 * against it and returns its centre as one.
 */
namespace Garvivik.Client.Droid.Logics.Calendar.Adorner
{
    public readonly struct AdornerLocation
    {
        public static readonly AdornerLocation Zero = new AdornerLocation(0, 0);

        public int X { get; }
        public int Y { get; }

        public AdornerLocation(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(AdornerLocation other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is AdornerLocation location && Equals(location);
        }

        public override int GetHashCode()
        {
            // X is multiplied by 397 before the XOR with Y, so (1,0) hashes to 397 and (0,1) to 1
            // instead of both hashing to 1.
            return (X * 397) ^ Y;
        }
    }
}
