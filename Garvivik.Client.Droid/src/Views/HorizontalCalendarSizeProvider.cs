/*
 * Maps dates to cell rectangles, and touch points back to dates, for a calendar that shows one
 * fixed term as rows of seven days. Row heights are computed once in the constructor and shared by
 * GetRect, GetDate and GetMinCellHeight through _heightByRow, keyed by row index from 0.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Client.Droid.Views.Calendar.Adorner;

#nullable enable

namespace Garvivik.Client.Droid.Views
{
    public class HorizontalCalendarSizeProvider : AdornerSizeProviderBase
    {
        private readonly UserTerm _term;
        private readonly int _height;
        private readonly IReadOnlyDictionary<int, int> _heightByRow;

        public HorizontalCalendarSizeProvider(ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer,
            UserTerm term, int height) : base(layerSurfaceContainer)
        {
            _term = term;
            _height = height;

            // Rows are the term's days rounded up to whole weeks; for 31 days and a height of 1003
            // that is 5 rows, four of 200 and one of 1003 - 800 = 203, so the rows add up to
            // exactly height.
            var rowCount = (term.Count + 6) / 7;
            var calculatedRowHeight = height / rowCount;
            var lastRowHeight = height - calculatedRowHeight * (rowCount - 1);

            _heightByRow = Enumerable.Repeat(calculatedRowHeight, rowCount - 1).StartWith(lastRowHeight)
                .WithIndex().ToDictionary(x => x.Index, x => x.Item);
        }

        /// <summary>
        /// The viewport is ignored: the whole term is always returned.
        /// </summary>
        public override UserTerm GetTerm(AdornerRect viewport)
        {
            return _term;
        }

        public override DayRect GetRect(UserDate date)
        {
            // Row and column count from the term's first day; rows outside the grid get the
            // off-screen rectangles of GetRowTopAndHeight.
            var offset = date.DayNumber - _term.Start.DayNumber;
            // Floor division, since C# truncates toward zero: offset -1 gives row -1 and column 6,
            // and offset -7 gives row -1 and column 0.
            var row = offset >= 0 ? offset / 7 : (offset - 6) / 7;
            var (left, width) = DayWidthProvider.GetLeftAndWidth(offset - row * 7);
            var (top, height) = GetRowTopAndHeight(row);
            return new DayRect(left, top, width, height, date);
        }

        public override UserDate GetDate(AdornerLocation location)
        {
            var row = GetRow(location.Y);
            var column = DayWidthProvider.GetIndex(location.X);
            return GetDateForIndex(row, column);

            int GetRow(int locationY)
            {
                // Points above the grid map to row 0 and points below it to the last row; with
                // rows of 200, y = 450 leaves -150 after three subtractions and yields row 2.
                if (locationY < 0) return 0;
                for (var i = 0; i < _heightByRow.Count; i++)
                {
                    locationY -= _heightByRow[i];
                    if (locationY < 0) return i;
                }

                return _heightByRow.Count - 1;
            }
        }

        private UserDate GetDateForIndex(int row, int column)
        {
            // Row 0, column 0 is the term's first day; each row adds 7 days.
            return _term.Start.AddDays(row * 7 + column);
        }

        public int GetMinCellHeight()

        {
            return _heightByRow.Values.Min();
        }

        private (int top, int height) GetRowTopAndHeight(int targetRow)
        {
            var topMost = _heightByRow[0];

            if (targetRow < 0)
            {
                return (-topMost, topMost);
            }

            if (targetRow >= _heightByRow.Count)
            {
                return (_height + topMost, topMost);
            }

            if (targetRow == 0)
            {
                return (0, topMost);
            }

            return (Enumerable.Range(0, targetRow).Select(x => _heightByRow[x]).Sum(), _heightByRow[targetRow]);
        }
    }
}
