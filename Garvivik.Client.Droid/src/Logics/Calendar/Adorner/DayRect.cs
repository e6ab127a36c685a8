/*
 * Pairs a calendar day's rectangle with its date and converts between absolute locations and stamp
 * positions expressed as fractions of the cell. GetStampLocation and GetStampPosition invert each
 * other up to the floor rounding. Two values are equal only when both rectangle and date match.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Logics.Calendar.Adorner
{
    public readonly partial struct DayRect : IEquatable<DayRect>
    {
        #region Property

        private readonly UserDate _date;
        public AdornerRect Rect { get; }
        public int X => Rect.X;
        public int Y => Rect.Y;
        public int Width => Rect.Width;
        public int Height => Rect.Height;
        public int Left => Rect.Left;
        public int Right => Rect.Right;
        public int Top => Rect.Top;
        public int Bottom => Rect.Bottom;

        #endregion

        #region Constructor

        public DayRect(AdornerRect rect, UserDate date)
        {
            Rect = rect;
            _date = date;
        }

        public DayRect(int x, int y, int width, int height, UserDate date)
            : this(new AdornerRect(x, y, width, height), date)
        {
        }

        #endregion

        #region Public Method

        public AdornerLocation GetStampLocation(StampPosition position)
        {
            // Worked example: with X 20, Width 100 and position.X 0.255, floor(25.5) gives 25, so
            // the location x is 45.
            var xLength = (int) Math.Floor(Width * position.X);
            var yLength = (int) Math.Floor(Height * position.Y);
            return new AdornerLocation(X + xLength, Y + yLength);
        }

        public StampPosition GetStampPosition(AdornerLocation location)
        {
            var distance = new AdornerLocation(location.X - X, location.Y - Y);
            // Reversing that example gives (45-20)/100 = 0.25, so the sub-pixel part is lost; a
            // zero Width or Height yields infinity or NaN rather than throwing.
            return new StampPosition((float) distance.X / Width, (float) distance.Y / Height);
        }

        /// <summary>
        /// Null or any non-DayRect object compares as unequal.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is DayRect rect ? Equals(rect) : false;

        /// <summary>Same cell rectangle on the same date.</summary>
        public bool Equals(DayRect other) => Rect.Equals(other.Rect) && _date.Equals(other._date);

        #endregion
    }
}
