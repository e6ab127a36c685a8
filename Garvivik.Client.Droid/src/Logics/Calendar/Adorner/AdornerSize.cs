/*
 * Defines two immutable integer value types for adorner geometry: a rectangle stored as origin
 * plus width and height, and a size. The rectangle derives its edges from those four fields,
 * converts to and from Android.Graphics.Rect, tests whether a location lies inside it, grows
 * outward, and returns its dimensions as the size type. Both types compare by value and hash with
 * the same multiply-by-397 and XOR scheme.
 */
using JetBrains.Annotations;
using System;

namespace Garvivik.Client.Droid.Logics.Calendar.Adorner
{
    public readonly struct AdornerRect : IEquatable<AdornerRect>
    {
        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }

        public int Left => X;
        /// <summary>
        /// Right and Bottom are origin plus extent; for X 10 and Width 5, Right is 15.
        /// </summary>
        public int Right => X + Width;
        public int Top => Y;
        public int Bottom => Y + Height;
        public AdornerSize Size => new AdornerSize(Width, Height);

        public AdornerRect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
        
        [PublicAPI]
        public static AdornerRect FromRect(Android.Graphics.Rect rect)
        {
            // Android's Width() and Height() give the extents, so the stored fields keep the
            // origin-plus-size form.
            return new AdornerRect(rect.Left, rect.Top, rect.Width(), rect.Height());
        }

        [PublicAPI]
        public static AdornerRect FromLTRB(int left, int top, int right, int bottom)
        {
            // Converts edges to extents; left 10 and right 25 give Width 15. Nothing is clamped,
            // so right less than left gives a negative width.
            return new AdornerRect(left, top, right - left, bottom - top);
        }

        [PublicAPI]
        public bool Contains(AdornerLocation location)
        {
            // Both edges are inclusive; with X 10 and Width 5, points at x 10 and x 15 both count
            // as inside.
            return Left <= location.X && location.X <= Right &&
                   Top <= location.Y && location.Y <= Bottom;
        }

        [PublicAPI, Pure]
        public Android.Graphics.Rect ToAndroidRect()
        {
            return new Android.Graphics.Rect(Left, Top, Right, Bottom);
        }

        [PublicAPI]
        public AdornerRect Extend(int size)
        {
            // Moves every edge outward by size, so width and height each grow by twice size;
            // Extend(2) on (10, 10, 5, 5) gives (8, 8, 9, 9). A negative size shrinks the
            // rectangle.
            return new AdornerRect(Left - size, Top - size, Width + size * 2, Height + size * 2);
        }

        public bool Equals(AdornerRect other)
        {
            return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is AdornerRect rect && Equals(rect);
        }

        public override int GetHashCode()
        {
            var hashCode = X;
            hashCode = (hashCode * 397) ^ Y;
            hashCode = (hashCode * 397) ^ Width;
            hashCode = (hashCode * 397) ^ Height;
            return hashCode;
        }
        
        /// <summary>
        /// Integer division truncates the half-extent, so a rectangle at X 0 with Width 5 has its
        /// centre at x 2.
        /// </summary>
        public AdornerLocation Center => new AdornerLocation(X + (Width / 2), Y + (Height / 2));
    }
    
    public readonly struct AdornerSize : IEquatable<AdornerSize>
    {
        
        public int Width { get; }
        public int Height { get; }

        public AdornerSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public bool Equals(AdornerSize other)
        {
            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is AdornerSize size && Equals(size);
        }

        public override int GetHashCode()
        {
            return (Width * 397) ^ Height;
        }
    }
}
