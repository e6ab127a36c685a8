/*
 * Turns a live calendar item into the serializable parameters object for its type. Only the
 * identifiers that type's LoadOrNull needs to find the item again are kept. A null item throws
 * ArgumentNullException. Any type without a case throws NotSupportedException naming that type.
 */
using System;
using JetBrains.Annotations;
using MessagePack;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    public static class CalendarItemExtensions
    {
        /// <exception cref="NotSupportedException">シリアライズできないカレンダー項目</exception>
        public static ICalendarItemParameters ToParameters([NotNull] this ICalendarItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            // The first matching case wins, so a new case for a subtype of an earlier case must go
            // above that case.
            switch (item)
            {
                case Schedule schedule:
                    return new ScheduleParameters(schedule.Id);

                case NormalRoutineItemBase normalRoutine:
                    // A routine item needs both the routine id and its repeat order, matching the
                    // two keys of RoutineItemParameters.
                    return new RoutineItemParameters(normalRoutine.RoutineId, normalRoutine.RepeatOrder);

                case AnomalyRoutineItemBase anomalyRoutine:
                    return new AnomalyRoutineItemParameters(anomalyRoutine.AnomalyRoutineId);

                case ReadOnlySchedule readOnlySchedule:
                    return new ReadOnlyScheduleParameters(readOnlySchedule.Id);

                case ReadableCalendarProviderSchedule calendarProviderSchedule:
                    return new CalendarProviderScheduleParameters(calendarProviderSchedule.InstanceIdentifier);

                case TermedTask termedTask:
                    return new TaskParameters(termedTask.Id);

                case Diary diary:
                    return new DiaryParameters(diary.Id);

                case Stamp stamp:
                    // Stamps are keyed by the value of GetId(), which StampParameters stores as
                    // its StampIdKey.
                    return new StampParameters(stamp.GetId());

                default:
                    throw new NotSupportedException(item.GetType().Name + " はシリアライズに対応していません。");
            }
        }
    }
}
