/*
 * Base for editing schedules in device calendars. It keeps the edit status passed to Initialize,
 * lists the editable properties, and checks dates against the range CalendarProviderBridge
 * supports. Status starts as null, so Initialize must run before Validate.
 */
using System;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Interop
{
    public class CalendarProviderScheduleEditingBase
    {
        protected ScheduleEditStatus Status { get; private set; } = null!;

        /// <summary>
        /// Date, routine and reminder are the only properties offered for editing.
        /// </summary>
        public ScheduleEditProperties AvailableProperties =>
            ScheduleEditProperties.Date | ScheduleEditProperties.Routine | ScheduleEditProperties.Reminder;

        public bool AllowDifferentDateRoutine { get; } = true;

        public virtual void Initialize(ScheduleEditStatus status) => Status = status;

        public LogicResult GetCanChangeRoutine() => LogicResult.Success();

        public LogicResult Validate()
        {
            if (string.IsNullOrEmpty(Status.Title.Value))
                LogicResult.Failure(null!);

            var terms = Status.DateTimes.Value;

            // Both limits compare dates only. A start on FirstDate or an end on LastDate passes at
            // any time of day.
            if (terms.StartsAt.Date < CalendarProviderBridge.FirstDate)
            {
                return LogicResult.Failure("このカレンダーでは作成できない日付です。");
            }

            if (terms.EndsAt.Date > CalendarProviderBridge.LastDate)
            {
                return LogicResult.Failure("このカレンダーでは作成できない日付です。");
            }

            if (Status.Routine.Value is { IsEnabled: true } routine)
            {
                //明示的な終了日が伸びている場合
                if (routine.RepeatEndsOn.HasValue)
                {
                    // Checked only for an enabled routine with an explicit end date; open-ended
                    // routines pass.
                    if (routine.RepeatEndsOn.Value > CalendarProviderBridge.LastDate)
                    {
                        return LogicResult.Failure("繰り返しの終了日がこのカレンダーでは作成できない日付です。");
                    }
                }
            }

            return LogicResult.Success();
        }
    }
}
