/*
 * Defines the item kinds shown in the calendar search list. Content items wrap a calendar item
 * together with the section date they sit under. SectionHeader carries a date and a
 * ready-formatted title. Indicator follows the year at one edge of the current search range.
 * CreateContentItem maps model items to content items, and ItemType lets a consumer tell the kinds
 * apart without type tests.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Client.Reactive.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class CalendarSearchViewModel 
    {
        /// <summary>
        /// One value per concrete item class, returned by IItem.ItemType.
        /// </summary>
        public enum ItemType
        {
            Schedule,
            Holiday,
            Task,
            SectionHeader,
            Indicator,
        }
        
        public static class Item
        {
            /// <summary>
            /// ReadOnlySchedule is tested first, so a value that is a ReadOnlySchedule becomes a
            /// Holiday even if it also matches a later case. Unknown types are logged and give
            /// null, which ItemSource skips.
            /// </summary>
            public static IContentItem CreateContentItem(ICalendarItem calendarItem, UserDate date)
            {
                switch (calendarItem)
                {
                    case ReadOnlySchedule holidayCalendarItem:
                        return new Holiday(holidayCalendarItem, date);
                    case ISchedule scheduleCalendarItem:
                        return new Schedule(scheduleCalendarItem, date);
                    case ITermedTask taskCalendarItem:
                        return new Task(taskCalendarItem, date);
                    default:
                        Logger.Warn($"Item type {calendarItem.GetType().Name} is unknown.");
                        return null;
                }
            }
            
            /// <summary>
            /// Keeps the strongly typed calendar item and exposes it as ICalendarItem through the
            /// interface. Term is read from the item on each access.
            /// </summary>
            public abstract class ContentItemBase<TItem> : IContentItem where TItem : ICalendarItem
            {
                public abstract ItemType ItemType { get; }

                public TItem CalendarItem { get; }

                public UserDate SectionDate { get; }
                
                public UserTerm Term => CalendarItem.CalendarTerm;
                
                ICalendarItem IContentItem.CalendarItem => CalendarItem;
            
                protected ContentItemBase(TItem calendarItem, UserDate sectionDate)
                {
                    CalendarItem = calendarItem;
                    SectionDate = sectionDate;
                }
            }

            public class Schedule : ContentItemBase<ISchedule>
            {
                public override ItemType ItemType => ItemType.Schedule;

                public string Title => CalendarItem.Title;

                public Schedule(ISchedule calendarItem, UserDate sectionDate) : base(calendarItem, sectionDate)
                {
                }
            }

            public class Holiday : ContentItemBase<ReadOnlySchedule>
            {
                public override ItemType ItemType => ItemType.Holiday;

                public string Title => CalendarItem.Title;


                public Holiday(ReadOnlySchedule calendarItem, UserDate sectionDate) : base(calendarItem, sectionDate)
                {
                }
            }

            public class Task : ContentItemBase<ITermedTask>
            {
                public override ItemType ItemType => ItemType.Task;

                public string Title => CalendarItem.Title;

                public Task(ITermedTask calendarItem, UserDate sectionDate) : base(calendarItem, sectionDate)
                {
                }
            }

            public class SectionHeader : IItem
            {
                public ItemType ItemType => ItemType.SectionHeader;

                public UserDate Date { get; }

                public string Title { get; }

                /// <summary>
                /// Title is the year string (only when the date's year differs from today's), the
                /// short date, the short day-of-week name in parentheses, then the rokuyo name
                /// after a space when enabled. It is computed once here.
                /// </summary>
                public SectionHeader(UserDate date, UserDate today, bool showRokuyo)
                {
                    Date = date;

                    var yearStr = (today.Year == Date.Year) ? "" : Date.ToYearString();
                    var rokuyoStr = showRokuyo ? $" {JapaneseCalendarHelper.GetRokuyo(Date).ToName()}" : "";

                    Title = $"{yearStr}{Date.ToShortString()}({Date.DayOfWeek.ToShortName()}){rokuyoStr}";
                }
            }

            /// <summary>
            /// Shows the year being searched at one edge of the range and holds a CurrentRange
            /// subscription until disposed.
            /// </summary>
            public class Indicator : IItem, IDisposable
            {
                private readonly IDisposable _listener;

                public ItemType ItemType => ItemType.Indicator;

                public IndicatorDirection Direction { get; }

                public IReadOnlyReactiveProperty<ushort> SearchingYear => _searchingYear;

                private readonly ReactiveProperty<ushort> _searchingYear = new ReactiveProperty<ushort>();

                public Indicator(IndicatorDirection direction, IObservable<UserTerm?> currentRange)
                {
                    Direction = direction;

                    // A null range is ignored, so SearchingYear keeps its last value, or 0 before
                    // any range arrives.
                    _listener = currentRange.SubscribeWeakWithLogging(range =>
                    {
                        if (!range.HasValue) return;

                        // A backward indicator takes the range's start year, a forward one its end
                        // year.
                        _searchingYear.Value = Direction switch
                        {
                            IndicatorDirection.Backward => range.Value.Start.Year,
                            IndicatorDirection.Forward => range.Value.End.Year,
                            _ => throw new ArgumentOutOfRangeException()
                        };
                    });
                }

                /// <summary>
                /// Stops updating SearchingYear; ItemSource calls this when it removes the
                /// indicator.
                /// </summary>
                public void Dispose()
                {
                    _listener.Dispose();
                }

                public enum IndicatorDirection
                {
                    Backward,
                    Forward,
                }
            }
        }

        /// <summary>
        /// A list item backed by a calendar item and placed in the section for SectionDate.
        /// </summary>
        public interface IContentItem : IItem
        {
            UserDate SectionDate { get; }
            
            ICalendarItem CalendarItem { get; }
        }

        public interface IItem
        {
            ItemType ItemType { get; }
        }
    }
}
