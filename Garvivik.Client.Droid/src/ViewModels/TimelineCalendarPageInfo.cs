/*
 * Converts between a date and the index of a fixed-length page, with pages counted from
 * Calendar.FirstDate and each page covering DaysInPage days. Seven-day pages are aligned to the
 * user's preferred head day of week, and other lengths use offset zero.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Shared;
using MessagePack;
using static Garvivik.Client.GarvivikApplication;

namespace Garvivik.Client.Droid.ViewModels
{
    [MessagePackObject]
    public class TimelineCalendarPageInfo
    {
        [Key(0)]
        public int PageIndex { get; set; }

        [Key(1)]
        public int DaysInPage { get; set; }

        private int GetHeadDayOfPage() => GetHeadDayOfPage(DaysInPage);
        private static int GetHeadDayOfPage(int daysInPage) => daysInPage != 7 ? 0 : (int)Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();

        private static readonly int _dayNumberOffset = Client.Logics.Domains.Calendar.Calendar.FirstDate.DayNumber;
        /// <summary>
        /// This is the inverse of From. For example, with DaysInPage 3 the offset term is (3-0)%3+1
        /// = 1, and FirstDate maps to page (0+1)/3 = 0, which starts one day before FirstDate and
        /// covers that date.
        /// </summary>
        public UserTerm GetTerm() => new UserTerm(new UserDate(PageIndex * DaysInPage - ((DaysInPage - GetHeadDayOfPage()) % DaysInPage + 1) + _dayNumberOffset), DaysInPage);

        [UsedImplicitly, Obsolete("シリアライザー専用です。", true)]
        public TimelineCalendarPageInfo()
        {
        }

        private TimelineCalendarPageInfo(int pageIndex, int daysInPage)
        {
            PageIndex = pageIndex;
            DaysInPage = daysInPage;
        }

        public static TimelineCalendarPageInfo From(UserDate date, int daysInPage)
        {
            var headDayOfWeek = GetHeadDayOfPage(daysInPage);
            // The shift (daysInPage - head) % daysInPage + 1 moves the page boundary onto the head
            // day before dividing. Integer division then picks the page.
            return new TimelineCalendarPageInfo((date.DayNumber - _dayNumberOffset + (daysInPage - headDayOfWeek) % daysInPage + 1) / daysInPage, daysInPage);
        }

        public override string ToString() => GetTerm().ToString();
        public TimelineCalendarPageInfo WithPageIndex(int pageIndex) => new TimelineCalendarPageInfo(pageIndex, DaysInPage);
        public TimelineCalendarPageInfo WithDate(UserDate date) => From(date, DaysInPage);
    }
}
