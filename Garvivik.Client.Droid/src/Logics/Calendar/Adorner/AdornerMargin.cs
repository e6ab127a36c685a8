/*
 * Immutable set of four integer edge insets with value equality. The shorter constructors all
 * chain to the four-edge one, so every margin stores explicit Left, Top, Right and Bottom values.
 */
namespace Garvivik.Client.Droid.Logics.Calendar.Adorner
{
    public readonly struct AdornerMargin
    {
       
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        public AdornerMargin(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Left and Right both take horizontal, and Top and Bottom both take vertical; for example
        /// (4, 8) gives Left 4, Top 8, Right 4, Bottom 8.
        /// </summary>
        public AdornerMargin(int horizontal, int vertical) : this(horizontal, vertical, horizontal, vertical)
        {
        }

        /// <summary>
        /// One value for all four edges; (3) is the same as (3, 3, 3, 3).
        /// </summary>
        public AdornerMargin(int margin) : this(margin, margin, margin, margin)
        {
        }

        public bool Equals(AdornerMargin other)
        {
            return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
        }

        public override bool Equals(object obj)
        {
            return obj is AdornerMargin rect && Equals(rect);
        }

        public override int GetHashCode()
        {
            // Folds the edges in Left, Top, Right, Bottom order with multiply-by-397 and XOR, so
            // margins that differ only by swapped edges usually hash differently.
            var hashCode = Left;
            hashCode = (hashCode * 397) ^ Top;
            hashCode = (hashCode * 397) ^ Right;
            hashCode = (hashCode * 397) ^ Bottom;
            return hashCode;
        }
    }
}
