/*
 * Creates a schedule in the device calendar chosen in the edit status and records it in a local
 * history of external schedules. It resolves the writable external calendar from the status's
 * calendar id and creates the schedule through it. Then, in one database transaction, it inserts
 * or refreshes the history row and trims older entries. Failures, including exceptions, return a
 * failed LogicResult. Success carries the schedule key and whether the calendar is visible.
 * Initialize must have supplied Status first.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Droid.Interop
{
    public class CalendarProviderScheduleCreator : CalendarProviderScheduleEditingBase, IExternalScheduleCreator
    {
        public LogicResult<ExternalScheduleSaveResult> Save()
        {
            try
            {
                // One timestamp is reused for the created, updated and deleted times, so every row
                // written in this save shares it.
                var sessionAt = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                
                // No selected calendar, or one without an id, fails before anything is written.
                if (Status.Calendar.Value?.GetCalendarIdOrNull() is not { } calendarId)
                {
                    return LogicResult.Failure<ExternalScheduleSaveResult>("保存に失敗しました。");
                }

                if (GarvivikApplication.Current.Calendar.CalendarSetItems.TryGetExternalCalendar<IWritableExternalCalendar>(calendarId.Cast(ClientObjectId.ExternalCalendar)) is not { } calendar)
                {
                    Logger.Warn($"invalid external calendar");
                    return LogicResult.Failure<ExternalScheduleSaveResult>("保存に失敗しました。");
                }

                var schedule = calendar.CreateSchedule(
                    Status.Title.Value,
                    Status.IsAllday.Value,
                    Status.DateTimes.Value.StartsAt,
                    Status.DateTimes.Value.EndsAt,
                    Status.Location.Value,
                    Status.Comment.Value,
                    Status.Routine.Value,
                    Status.Reminders.Value.ToMarginMinutes());

                if (schedule is null)
                {
                    Logger.Warn($"failed to create external schedule");
                    return LogicResult.Failure<ExternalScheduleSaveResult>("保存に失敗しました。");
                }

                //MEMO: 端末のカレンダープロバイダの都合上、外部カレンダーはプロバイダが独自採番する ID が取得先によって異なる
                //　　　あわせて過去予定から作成した予定は新規予定ではなく履歴として扱っているため、識別キーは外部予定から取る
                //          （自動で上書き更新が行われるなどのケースは起こりえないので新規とするのが妥当）

                using (var repository = DbRepositories.CalendarExternalScheduleWithTransaction())
                {
                    // History is keyed by calendar type, calendar id and the schedule's history
                    // identifier, so an existing entry is refreshed rather than duplicated.
                    var history = repository.GetHistoryOrNull(calendar.ExternalCalendarType, calendar.Id, schedule.HistoryIdentifier);

                    if (history is null)
                    {
                        repository.Insert(new UserExternalScheduleHistoryData
                        {
                            UserId = GarvivikApplication.Current.UserContext.UserId,
                            CalendarType = calendar.ExternalCalendarType,
                            ExternalCalendarId = calendar.Id,
                            ScheduleIdentifier = schedule.HistoryIdentifier,
                            ClientCreatedAt = sessionAt,
                            ClientUpdatedAt = sessionAt,
                            ClientDeletedAt = null,
                        });
                    }
                    else
                    {
                        history.ClientUpdatedAt = sessionAt; //表示順を最下位に持ってくる
                        repository.Update(history);
                    }

                    // Keeps the first 20 histories in the order GetHistories returns them and
                    // soft-deletes the rest with the session time. For example, 23 histories lead
                    // to three deletions.
                    foreach (var deleteHistory in repository.GetHistories().Skip(20))
                    {
                        repository.Delete(deleteHistory.UserExternalScheduleHistoryId, sessionAt);
                    }

                    // Reached only after the insert or update and the trimming succeed; an
                    // exception before this leaves the using block without committing.
                    repository.CompleteTransaction();
                }

                var isVisible = ((ICalendarItemSource)calendar).Settings.IsVisible;
                // The schedule is saved either way; the attention message is attached only when
                // its calendar is hidden.
                return LogicResult.Success(new ExternalScheduleSaveResult(schedule.Key, isVisible, true))
                    .WithMessage(isVisible ? null : ScheduleEditor.Messages.InvisibleScheduleAttention);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return LogicResult.Failure<ExternalScheduleSaveResult>("保存に失敗しました。");
            }
        }
    }
}
