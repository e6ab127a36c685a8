/*
 * Common logic for editing stored Garvivik items, shared by the one-off, routine, anomaly and
 * conversion providers. A date change shifts the routine start when repetition is on. Calendar
 * changes, templates and history are always refused. Asking whether the routine may change
 * switches repetition off for a multi-day term.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        /// <summary>
        /// Base for editing stored Garvivik items. The calendar is fixed, and only labels within it
        /// can be chosen.
        /// </summary>
        abstract class GarvivikScheduleEditProviderBase : ProviderBase
        {
            public sealed override bool IsEdit => true;
            protected sealed override CalendarType CalendarType => CalendarType.Garvivik;

            /// <summary>
            /// Fixed for every stored Garvivik item, unlike the creation base, which can widen it
            /// to All.
            /// </summary>
            public override ScheduleEditProperties AvailableProperties
                => ScheduleEditProperties.Date | ScheduleEditProperties.Label
                    | ScheduleEditProperties.Reminder | ScheduleEditProperties.Routine
                    | ScheduleEditProperties.AttachmentFile;

            protected GarvivikScheduleEditProviderBase(ScheduleEditor editor) : base(editor)
            { }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, EditorScheduleTerm dateTimes)
            {
                if (Status.Routine.Value.IsEnabled)
                {
                    var startsAt = Status.DateTimes.Value.StartsAt;
                    // 開始日が異なっていたら，繰り返しの開始日を更新する
                    if (startsAt.Date != dateTimes.StartsAt.Date)
                    {
                        // Example: moving the start from the 3rd to the 4th updates a clone from
                        // the 3rd to the 4th. ChangeRoutine's permission check then still sees the
                        // old term, since the new one is written below.
                        var newRoutine = Status.Routine.Value.Clone();
                        newRoutine.Update(startsAt.Date, dateTimes.StartsAt.Date);
                        ChangeRoutine(newRoutine);
                    }
                }

                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            /// <summary>
            /// A stored Garvivik item can never move to another calendar.
            /// </summary>
            protected override LogicResult GetCanChangeCalendarCore() => LogicResult.Failure();

            protected override LogicResult ChangeCalendarCore(CalendarType type, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> id)
                => LogicResult.Failure();

            /// <summary>
            /// Succeeds only for a Garvivik calendar, returning the id whose labels may be chosen.
            /// </summary>
            protected override LogicResult<ClientCalendarId> GetCanChangeLabelCore()
                => Status.Calendar.Value is GarvivikCalendarInfo calendar
                    ? LogicResult.Success(calendar.Id)
                    : LogicResult.Failure<ClientCalendarId>();

            protected override LogicResult ChangeLabelCore(ClientCalendarLabelDefinitionId id)
            {
                // Repeated from ChangeLabel to obtain the calendar id.
                var currentCalendarId = GetCanChangeLabel();
                if (!currentCalendarId.IsSucceeded) return currentCalendarId;

                // A missing label, or one from another calendar, fails and keeps the current
                // label.
                if (GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarLabels
                        .GetValueOrDefault(id) is var label
                    && label != null
                    && label.CalendarId == currentCalendarId.Data)
                {
                    Status.Label.Value = label;
                    return LogicResult.Success();
                }
                return LogicResult.Failure();
            }

            protected override LogicResult GetCanChangeRoutineCore()
            {
                // 編集中の予定が一日をまたぐ場合、繰り返すことはできません
                if (!EditorHelper.IsSameDay(Status.DateTimes.Value))
                {
                    // ただし、繰り返し予定とは共通した UI のため、繰り返しなしの設定にはしておく
                    ChangeRoutineCore(RoutineParameters.Disable);
                    // ChangeRoutineCore is used directly because ChangeRoutine would call this
                    // check again. In the routine and non-independent anomaly edit providers, the
                    // disable also swaps to a conversion provider.
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }
                return LogicResult.Success();
            }

            /// <summary>
            /// Stored items take no templates or history, so the editor reports failure.
            /// </summary>
            protected override LogicResult ApplyTemplateCore(ScheduleTemplateItem template)
                => LogicResult.Failure();

            protected override LogicResult ApplyHistoryCore(ScheduleHistoryItemBase history)
                => LogicResult.Failure();
        }
    }
}
