/*
 * Maps between scroll positions and calendar dates for a vertical calendar made of week rows of
 * fixed CellHeight, with one column per day. Row indexes count from a first day that depends on
 * the user's head-day-of-week preference, cached in a shared FirstDayProvider. GetTerm turns a
 * viewport into a date range padded by two weeks, GetRect turns a date into its cell rectangle,
 * and GetDate turns a location back into a date.
 */
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Client.Droid.Views.Calendar.Adorner;

namespace Garvivik.Client.Droid.Views
{
    public class VerticalCalendarSizeProvider : AdornerSizeProviderBase
    {
        /// <summary>
        /// Number of extra week rows included above and below the visible area.
        /// </summary>
        private const int _extendedViewportWeeks = 2;
        private static readonly FirstDayProvider _firstDay = new FirstDayProvider();

        public int CellHeight { get; }

        public VerticalCalendarSizeProvider(ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer)
            : base(layerSurfaceContainer)
        {
            CellHeight = ResolveDimensionPixelSize(Resource.Dimension.calendar_cell_height);
        }

        public override UserTerm GetTerm(AdornerRect viewport)
        {
            // Integer division gives row indexes. With CellHeight 100, Top 250 and Bottom 1020 the
            // rows are 2 and 10, so start is the first day plus 0 days and end is the first day
            // plus 12*7+6 = 90 days. Near the top the row goes negative and yields dates before
            // the first day.
            var startY = viewport.Top / CellHeight;
            var start = GetDateForIndex(startY - _extendedViewportWeeks, 0);
            var endY = viewport.Bottom / CellHeight;
            var end = GetDateForIndex(endY + _extendedViewportWeeks, 6); // 6 は「日～土」の土の位置
            return new UserTerm(start, end);
        }

        public override DayRect GetRect(UserDate date)
        {
            // Finds the week holding the date under the current head day of week; offset is the
            // date's column in that week, e.g. 2 for its third day.
            var week = date.ToWeek(GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek());
            var dayOfWeek = week.BeginningDayOfWeek;
            var offset = date.DayNumber - dayOfWeek.DayNumber;
            var (left, width) = DayWidthProvider.GetLeftAndWidth(offset);

            // The row index is the distance in weeks from the week holding Calendar.FirstDate, so
            // top is that count times CellHeight.
            var topIndex = week.WeekNumber - Garvivik.Client.Logics.Domains.Calendar.Calendar.FirstDate.ToWeek(GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek()).WeekNumber;
            var top = topIndex * CellHeight;

            return new DayRect(left, top, width, CellHeight, date);
        }

        public override UserDate GetDate(AdornerLocation location)
        {
            // Reverses GetRect: Y picks the row by CellHeight, and DayWidthProvider maps X to the
            // day column.
            var row = location.Y / CellHeight;
            var column = DayWidthProvider.GetIndex(location.X);
            return GetDateForIndex(row, column);
        }

        /// <summary>
        /// Stepping back exactly 14 days and taking that week's first day gives the start of the
        /// week two weeks before the target's week.
        /// </summary>
        public UserDate GetViewportStartDate(UserDate targetDate)
        {
            return UserWeek.FromDate(targetDate.AddDays(-14), GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek())[0];
        }

        /// <summary>
        /// Offset from the first day is seven days per row plus the column, e.g. row 3, column 2
        /// adds 23 days.
        /// </summary>
        private static UserDate GetDateForIndex(int row, int column)
        {
            return _firstDay.Value.AddDays(row * 7 + column);
        }

        /// <summary>
        /// The static instance is shared by all providers, and the first day is recomputed only
        /// when the head-day-of-week preference changes.
        /// </summary>
        private class FirstDayProvider
        {
            /// <summary>
            /// Until the preference differs from default(DayOfWeeks), Calendar.FirstDate is
            /// returned unchanged.
            /// </summary>
            private UserDate _cachedFirstDay = Garvivik.Client.Logics.Domains.Calendar.Calendar.FirstDate;
            private DayOfWeeks _cachedHeadDayOfWeek;

            public UserDate Value
            {
                get
                {
                    var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value;
                    if (headDayOfWeek != _cachedHeadDayOfWeek)
                    {
                        _cachedHeadDayOfWeek = headDayOfWeek;
                        _cachedFirstDay = Garvivik.Client.Logics.Domains.Calendar.Calendar.GetFirstWeek().BeginningDayOfWeek;
                    }
                    return _cachedFirstDay;
                }
            }
        }
    }
}
