/*
 * Turns the creation, editing and deletion of schedules, tasks, diaries and external items into
 * focus values and pushes them through one subject. Subscribers to Source get a Day when only a
 * date should be shown, and an Item when a single calendar item on that date should be picked out.
 * Item holds a predicate that is built on MatchCalendarItem. Unfocus and Nothing carry no data.
 * Each public or internal entry point wraps its id into a family id, picks a focus in a matching
 * Core method, and then calls Push.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public sealed partial class CalendarItemFocus : IDisposable
    {
        /// <summary>
        /// A plain Subject keeps no history, so a subscriber only gets focus values pushed after it
        /// subscribes.
        /// </summary>
        private readonly Subject<IFocus> _source = new Subject<IFocus>();

        internal CalendarItemFocus()
        {
        }

        /// <summary>
        /// AsObservable hides the subject, so subscribers can read the stream but cannot push into
        /// it.
        /// </summary>
        public IObservable<IFocus> Source => _source.AsObservable();

        public void Clear()
        {
            // Unfocus tells subscribers to drop the current focus, unlike Nothing, which is only
            // returned by the editing paths.
            Push(new Unfocus());
        }

        // Schedule

        internal void FromScheduleCreation(ClientScheduleId id, UserDate startsAt, CalendarLabel label)
        {
            Push(FromScheduleCreationCore(new ScheduleFamilyId(id), startsAt, label.Settings.IsVisible));
        }

        internal void FromScheduleCreation(ClientRoutineId id, UserDate startsAt, CalendarLabel label)
        {
            // A routine gets RepeatOrder(0), which is the same family id that MatchCalendarItem
            // builds for a RoutineScheduleItem.
            Push(FromScheduleCreationCore(new ScheduleFamilyId(id, new RepeatOrder(0)), startsAt, label.Settings.IsVisible));
        }

        internal void FromScheduleCreation(ExternalItemKey key, UserDate startsAt, bool isVisible)
        {
            Push(FromScheduleCreationCore(key, startsAt, isVisible));
        }

        /// <summary>
        /// The result depends only on startsAt, so a newly created schedule focuses its day,
        /// whatever its id or visibility.
        /// </summary>
        private IFocus FromScheduleCreationCore(ScheduleFamilyId id, UserDate startsAt, bool isVisible)
        {
            return new Day(startsAt);
        }

        private IFocus FromScheduleCreationCore(ExternalItemKey key, UserDate startsAt, bool isVisible)
        {
            return new Day(startsAt);
        }

        public void FromScheduleDeletion(UserDate date)
        {
            Push(FromScheduleDeletionCore(date));
        }

        private IFocus FromScheduleDeletionCore(UserDate date)
        {
            return new Day(date);
        }

        internal void FromScheduleEditing(ClientScheduleId id, UserDate startsAt, CalendarLabel label)
        {
            Push(FromScheduleEditingCore(new ScheduleFamilyId(id), startsAt, label.Settings.IsVisible));
        }

        internal void FromScheduleEditing(ExternalItemKey key, UserDate startsAt, bool isVisible)
        {
            Push(FromScheduleEditingCore(key, startsAt, isVisible));
        }

        /// <summary>
        /// Only Normal family ids can produce an item focus. For example, a Normal id whose label
        /// is hidden gives Day(startsAt), and a visible one gives Item(startsAt, predicate). Any
        /// other family type yields Nothing.
        /// </summary>
        private IFocus FromScheduleEditingCore(ScheduleFamilyId id, UserDate startsAt, bool isVisible)
        {
            switch (id.Type)
            {
                case ScheduleFamilyType.Normal:
                    if (!isVisible) return new Day(startsAt);
                    // The lambda captures id, and the match runs later, whenever the holder of the
                    // Item tests calendar items against it.
                    return new Item(startsAt, x => MatchCalendarItem(x, id));

                default:
                    return new Nothing();
            }
        }

        private IFocus FromScheduleEditingCore(ExternalItemKey key, UserDate startsAt, bool isVisible)
        {
            // External items have no family type, so visibility alone decides between Day and
            // Item.
            if (!isVisible) return new Day(startsAt);
            return new Item(startsAt, x => MatchCalendarItem(x, externalItemKey: key));
        }

        // Task

        internal void FromTaskCreation(ClientTaskId id, UserDate startsAt, GarvivikProjectInfo project)
        {
            Push(FromTaskCreationCore(new TaskFamilyId(id), startsAt, project.Settings.IsVisible));
        }

        internal void FromTaskCreation(ClientRoutineId id, UserDate startsAt, GarvivikProjectInfo project)
        {
            Push(FromTaskCreationCore(new TaskFamilyId(id, new RepeatOrder(0)), startsAt, project.Settings.IsVisible));
        }

        private IFocus FromTaskCreationCore(TaskFamilyId id, UserDate startsAt, bool isVisible)
        {
            return new Day(startsAt);
        }

        internal void FromTaskDeletion(UserDate date)
        {
            Push(FromTaskDeletionCore(date));
        }

        private IFocus FromTaskDeletionCore(UserDate date)
        {
            return new Day(date);
        }

        internal void FromTaskEditing(ClientTaskId id, UserDate startsAt, GarvivikProjectInfo project)
        {
            Push(FromTaskEditingCore(new TaskFamilyId(id), startsAt, project.Settings.IsVisible));
        }

        /// <summary>
        /// Uses the same rule as schedule editing: Normal and visible gives Item, Normal and hidden
        /// gives Day, and any other type gives Nothing.
        /// </summary>
        private IFocus FromTaskEditingCore(TaskFamilyId id, UserDate startsAt, bool isVisible)
        {
            switch (id.Type)
            {
                case TaskFamilyType.Normal:
                    if (!isVisible) return new Day(startsAt);
                    return new Item(startsAt, x => MatchCalendarItem(x, taskId: id));

                default:
                    return new Nothing();
            }
        }

        // Diary

        internal void FromDiaryCreation(ClientDiaryId id, UserDate date)
        {
            // Diaries skip the visibility check and always get an item focus on their date.
            Push(new Item(date, x => MatchCalendarItem(x, diaryId: id)));
        }

        internal void FromDiaryEditing(ClientDiaryId id, UserDate date)
        {
            Push(new Item(date, x => MatchCalendarItem(x, diaryId: id)));
        }

        internal void FromDiaryDeletion(UserDate date)
        {
            Push(new Day(date));
        }

        // ICalendarItem

        private bool MatchCalendarItem(ICalendarItem item, ScheduleFamilyId? scheduleId = null, TaskFamilyId? taskId = null, ClientDiaryId? diaryId = null, ExternalItemKey? externalItemKey = null)
        {
            // Each case compares only against the id argument for its own kind of item, so a
            // predicate built with just taskId matches only task kinds. Any item of an unlisted
            // type returns false.
            switch (item)
            {
                case Schedule sc:
                    return new ScheduleFamilyId(sc.Id) == scheduleId;

                case RoutineScheduleItem rs:
                    return new ScheduleFamilyId(rs.RoutineId, new RepeatOrder(0)) == scheduleId;

                case AnomalySchedule ac:
                    return new ScheduleFamilyId(ac.AnomalyRoutineId) == scheduleId;

                case TermedTask task:
                    return new TaskFamilyId(task.Id) == taskId;

                case RoutineTaskItem rt:
                    return new TaskFamilyId(rt.RoutineId, new RepeatOrder(0)) == taskId;

                case AnomalyTask at:
                    return new TaskFamilyId(at.AnomalyRoutineId) == taskId;

                case Diary dairy:
                    return dairy.Id == diaryId;

                // The switch takes the first case that matches, so an object that is both a
                // concrete type above and IExternalItem is matched by the concrete case.
                case IExternalItem externalItem:
                    return externalItem.Key == externalItemKey;

                default:
                    return false;
            }
        } 

        private void Push(IFocus item)
        {
            // OnNext runs the subscribers on the caller's thread before Push returns.
            _source.OnNext(item);
        }

        public void Dispose()
        {
            // Once the subject is disposed, any later Push raises ObjectDisposedException.
            _source.Dispose();
        }

        private class Day : IDay
        {
            public UserDate TargetDate { get; }
            internal Day(UserDate targetDate) => TargetDate = targetDate;
        }

        /// <summary>
        /// Item derives from Day, so a subscriber that handles IDay also gets the target date of an
        /// item focus.
        /// </summary>
        private class Item : Day
        {
            private readonly Predicate<ICalendarItem> _itemSelector;

            public Item(UserDate targetDate, Predicate<ICalendarItem> itemSelector) : base(targetDate)
            {
                _itemSelector = itemSelector;
            }
        }

        private class Unfocus : IUnfocus { }

        private class Nothing : INothing { }

        public interface IDay : IFocus
        {
            UserDate TargetDate { get; }
        }
    }
}
