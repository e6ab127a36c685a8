/*
 * Common logic for creating Garvivik schedules, whether one-off or repeating. Whether a stamp is
 * attached and whether any external creators exist decide both the offered properties and whether
 * the calendar may change. Only moves to external calendars are carried out, and each one swaps to
 * ExternalScheduleCreationProvider. Labels are limited to the current Garvivik calendar, and
 * asking about routine changes disables repetition for multi-day terms.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        /// <summary>
        /// Garvivik スケジュール (not Routine) の作成プロバイダです．
        /// </summary>
        abstract class GarvivikScheduleCreationProviderBase : CreationProviderBase
        {
            protected override sealed CalendarType CalendarType => CalendarType.Garvivik;

            /// <summary>
            /// Checked both for the reduced property set and for refusing calendar changes.
            /// </summary>
            private bool HasStamp => Status.Stamp.Value != null;

            /// <summary>
            /// Example: no stamp and at least one external creator give All, while a stamp alone
            /// gives the five listed flags.
            /// </summary>
            public override ScheduleEditProperties AvailableProperties
                => HasStamp || Context.ExternalScheduleEditors.IsEmpty()  // スタンプがある or 外部カレンダーがない場合では機能制限
                    ? ScheduleEditProperties.Date | ScheduleEditProperties.Label
                        | ScheduleEditProperties.Reminder | ScheduleEditProperties.Routine
                        | ScheduleEditProperties.AttachmentFile
                    : ScheduleEditProperties.All;

            protected GarvivikScheduleCreationProviderBase([NotNull] ScheduleEditor editor, [NotNull] ICreationContext context) : base(editor, context)
            { }

            protected override LogicResult GetCanChangeCalendarCore() =>
                !HasStamp && !Context.ExternalScheduleEditors.IsEmpty()
                    ? LogicResult.Success()
                    // スタンプがある or 外部カレンダーがない場合は切り替えられない
                    : LogicResult.Failure();

            protected override LogicResult ChangeCalendarCore(CalendarType type, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> id)
            {
                switch (type)
                {
                    // Garvivik creation providers never move to another Garvivik calendar through
                    // this call. Only a label change is possible.
                    case CalendarType.Garvivik:
                        // Refused whatever the id.
                        return LogicResult.Failure();
                    case CalendarType.External:
                        var calendarId = id.Cast(ClientObjectId.ExternalCalendar);
                        // The target must be a writable external calendar with a creator for its
                        // type; otherwise Status is left as it is.
                        if (GarvivikApplication.Current.Calendar.CalendarSetItems.TryGetExternalCalendar<IWritableExternalCalendar>(calendarId)
                                is var calendar
                            && calendar != null
                            && Context.ExternalScheduleEditors.ContainsKey(calendar.ExternalCalendarType))
                        {
                            // Written before the swap so that Status already holds the external
                            // calendar when the new provider binds its creator.
                            Status.Calendar.Value = calendar;
                            RaiseProviderChanged(new ExternalScheduleCreationProvider(Editor, Context, calendar));
                            return LogicResult.Success();
                        }
                        return LogicResult.Failure();
                    default:
                        Logger.Warn($"未知の {nameof(CalendarType)} '{type}' が指定されました。");
                        return LogicResult.Failure();
                }
            }

            /// <summary>
            /// The returned id is the calendar whose labels may be chosen. A calendar of another
            /// kind fails.
            /// </summary>
            protected override LogicResult<ClientCalendarId> GetCanChangeLabelCore()
                => Status.Calendar.Value is GarvivikCalendarInfo calendar
                    ? LogicResult.Success(calendar.Id)
                    : LogicResult.Failure<ClientCalendarId>();

            protected override LogicResult ChangeLabelCore(ClientCalendarLabelDefinitionId id)
            {
                // Called again, though ChangeLabel already checked it, to obtain the calendar id.
                var currentCalendarId = GetCanChangeLabel();
                if (!currentCalendarId.IsSucceeded) return currentCalendarId;

                // The label must exist and belong to the current calendar; otherwise the old label
                // stays.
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

            /// <summary>
            /// Example: a term from 23:00 to 01:00 the next day fails here, and repetition is
            /// switched off as a side effect.
            /// </summary>
            protected override LogicResult GetCanChangeRoutineCore()
            {
                // 編集中の予定が一日をまたぐ場合、繰り返すことはできません
                if (!EditorHelper.IsSameDay(Status.DateTimes.Value))
                {
                    // ただし、繰り返し予定とは共通した UI のため、繰り返しなしの設定にはしておく
                    ChangeRoutineCore(RoutineParameters.Disable);
                    // ChangeRoutineCore is called directly above because ChangeRoutine would run
                    // this check again and recurse. In the routine creation provider, the disable
                    // also swaps to the one-off provider.
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }
                return LogicResult.Success();
            }

            [NotNull]
            protected EditedSchedule GetEditedSchedule() => EditedSchedule.FromEditor(Status);
        }
    }
}
