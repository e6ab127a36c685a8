/*
 * Shared base for the providers that create new items, in Garvivik or external calendars. A new
 * item counts as dirty once it has a non-empty title or any attachment, and it never offers scope
 * selection. Templates and history entries are applied to the shared Status. When their calendar
 * differs from the current one, a calendar change is requested first and the whole entry is
 * applied again through Editor, so that whichever provider is installed at that point handles it.
 * Otherwise title, location, comment, times and reminders are copied. UpdateRoutineIfDateChanged
 * keeps the routine start in step when a subclass moves the start date.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using System.Linq;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        abstract class CreationProviderBase : ProviderBase
        {
            /// <summary>
            /// Gives access to the external creators keyed by external calendar type. It is passed
            /// on to every creation provider this one swaps to.
            /// </summary>
            [NotNull]
            protected ICreationContext Context { get; }

            public sealed override bool IsEdit => false;

            /// <summary>
            /// Only the title and attachments decide dirtiness. A new item with just times or
            /// reminders set is not dirty.
            /// </summary>
            protected override bool IsScheduleDirty => !string.IsNullOrEmpty(Status.Title.Value);

            protected override bool IsAttachmentDirty => Status.AttachmentFiles.Any();

            public override RoutineApplicableScopeOptions SelectableScopes =>
                // 現状の実装では常に独立したものを扱う
                RoutineApplicableScopeOptions.NoSelection;

            protected CreationProviderBase([NotNull] ScheduleEditor editor, [NotNull] ICreationContext context) : base(editor)
            {
                Context = context;
            }

            /// <summary>
            /// Must be called before the new term is written, because it reads the old term from
            /// Status. Called afterwards, it would compare the term with itself and do nothing.
            /// Example: moving the start from the 3rd to the 5th updates a clone of the routine
            /// from the 3rd to the 5th and passes it to ChangeRoutine, which still applies the
            /// routine permission check.
            /// </summary>
            protected void UpdateRoutineIfDateChanged(EditorScheduleTerm newTerm)
            {
                var oldTerm = Status.DateTimes.Value;
                if (oldTerm.StartsAt.Date != newTerm.StartsAt.Date)
                {
                    var newRoutine = Status.Routine.Value.Clone();
                    newRoutine.Update(oldTerm.StartsAt.Date, newTerm.StartsAt.Date);
                    ChangeRoutine(newRoutine);
                }
            }

            protected override LogicResult ApplyTemplateCore(ScheduleTemplateItem template)
            {
                // カレンダーとラベルの設定があったら
                if (template.GetLabelInfo() is var labelInfo && labelInfo != null)
                {
                    // Only the label definition id and the calendar id from the label info are
                    // used.
                    var (id, _, _, calendarId) = labelInfo.Value;
                    var currentCalendarId = Status.Calendar.Value == null
                        ? null
                        : EditorHelper.GetCalendarIdOrNull(Status.Calendar.Value);
                    var newCalendarId = new AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>(calendarId);
                    // Comparing wrapped ids covers both Garvivik and external ids. A null current
                    // id always counts as different.
                    if (currentCalendarId != newCalendarId)
                    {
                        // Garvivik is requested because the template label belongs to a Garvivik
                        // calendar. A Garvivik creation provider refuses this type, while an
                        // external creation provider swaps to a Garvivik one.
                        var calendarResult = ChangeCalendar(CalendarType.Garvivik, newCalendarId);
                        // 変更前のカレンダーが外部カレンダーだった場合はいけるはず
                        if (!calendarResult.IsSucceeded && CalendarType == CalendarType.External)
                        {
                            // ただし、変更後のカレンダーが外部カレンダーの場合は失敗する
                            // そういう場合は変更は行わず終了する
                            return calendarResult;
                        }
                        // 別のエディタと交換されたのでそれに対して適用する
                        return Editor.ApplyTemplate(template);
                    }
                    {
                        // Reached only when the current calendar already matches. ChangeLabelCore
                        // also requires the label to belong to that calendar.
                        var labelResult = ChangeLabel(id);
                        if (!labelResult.IsSucceeded) return labelResult;
                    }
                }

                // Null fields leave Status unchanged, but an empty string still overwrites.
                if (template.ScheduleTitle != null)
                {
                    Status.Title.Value = template.ScheduleTitle;
                }
                if (template.Location != null)
                {
                    Status.Location.Value = template.Location;
                }
                if (template.Comment != null)
                {
                    Status.Comment.Value = template.Comment;
                }

                // A null IsAllday leaves both the flag and the term untouched.
                if (template.IsAllday is bool isAllday)
                {
                    if (isAllday)
                    {
                        // Only the flag changes, and the current term is passed back unchanged.
                        ChangeDateTimes(true, Status.DateTimes.Value);
                    }
                    else
                    {
                        // Template times replace the time of day on the current dates, and each
                        // end keeps its own date. Example: a current term of 2nd 09:00 to 2nd
                        // 10:00 with template times 13:00 and 14:30 becomes 2nd 13:00 to 2nd
                        // 14:30.
                        var startsAt = Status.DateTimes.Value.StartsAt;
                        if (template.StartTime is UserTime startTime)
                        {
                            startsAt = startsAt.Date.Add(startTime);
                        }
                        var endsAt = Status.DateTimes.Value.EndsAt;
                        if (template.EndTime is UserTime endTime)
                        {
                            endsAt = endsAt.Date.Add(endTime);
                        }
                        // Goes through ChangeDateTimes so that provider rules such as the one-day
                        // limit apply. Its result is not checked.
                        ChangeDateTimes(false, new EditorScheduleTerm(startsAt, endsAt));
                    }
                }

                if (template.Reminders.Any())
                {
                    // 以下の条件を満たしたとき，前方互換のための安全にスルーさせるため警告のみ出力し return しない
                    //   IsAllday がない場合
                    if (template.IsAllday is null)
                    {
                        Logger.Warn(
                            $"{nameof(ScheduleTemplate)}.{nameof(template.IsAllday)} == null なので" +
                            $" {nameof(ScheduleTemplateReminderData)} 適用できません");
                    }
                    else
                    {
                        // Reminders are applied only when IsAllday is known.
                        ChangeReminders(template.Reminders.ToReminderSelections());
                    }
                }

                // Returned even when the date change inside was refused.
                return LogicResult.Success();
            }

            protected override LogicResult ApplyHistoryCore(ScheduleHistoryItemBase history)
            {
                // Only the two history kinds are matched. Any other kind goes straight to copying
                // fields.
                switch (history)
                {
                    // カレンダーが違ったらそれ用のエディタと交換してもらって再度適用する
                    case GarvivikScheduleHistoryItem garvivik:
                        {
                            // A missing current calendar yields null, which never equals the
                            // history calendar.
                            var currentCalendarId = Status.Calendar.Value == null
                                ? null
                                : EditorHelper.GetCalendarIdOrNull(Status.Calendar.Value);
                            var newCalendarId = new AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>(garvivik.CalendarId);
                            if (currentCalendarId != newCalendarId)
                            {
                                // As with templates, Garvivik is requested and the entry is
                                // applied again through Editor after the change.
                                var calendarResult = ChangeCalendar(CalendarType.Garvivik, newCalendarId);
                                // 変更前のカレンダーが外部カレンダーだった場合はいけるはず
                                if (!calendarResult.IsSucceeded && CalendarType == CalendarType.External)
                                {
                                    // ただし、変更後のカレンダーが外部カレンダーの場合は失敗する
                                    // そういう場合は変更は行わず終了する
                                    return calendarResult;
                                }
                                return Editor.ApplyHistory(history);
                            }
                            // Only Garvivik history carries a label. It must belong to the
                            // now-current calendar.
                            var labelResult = ChangeLabel(garvivik.LabelDefinitionId);
                            if (!labelResult.IsSucceeded) return labelResult;
                        }
                        break;
                    // External history carries no label, so only the calendar is compared.
                    case ExternalScheduleHistoryItem external:
                        {
                            var currentCalendarId = Status.Calendar.Value == null
                                ? null
                                : EditorHelper.GetCalendarIdOrNull(Status.Calendar.Value);
                            var newCalendarId = new AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>(external.ExternalCalendarId);
                            if (currentCalendarId != newCalendarId)
                            {
                                var calendarResult = ChangeCalendar(CalendarType.External, newCalendarId);
                                // Any failed external change returns here, whatever the current
                                // provider type.
                                if (!calendarResult.IsSucceeded)
                                {
                                    return calendarResult;
                                }
                                // After the swap, the new provider applies the same entry.
                                return Editor.ApplyHistory(history);
                            }
                        }
                        break;
                }

                // Null fields leave Status unchanged.
                if (history.Title != null)
                {
                    Status.Title.Value = history.Title;
                }
                if (history.Location != null)
                {
                    Status.Location.Value = history.Location;
                }
                if (history.Comment != null)
                {
                    Status.Comment.Value = history.Comment;
                }

                // All-day history keeps its length in days but is moved to the current start, and
                // the end time of day comes from the current end. Example: history from the 1st to
                // the 3rd (2 days) with a current term of 10th 09:00 to 10th 10:00 gives 10th
                // 09:00 to 12th 10:00.
                if (history.IsAllday)
                {
                    var days = history.EndsAt.Date - history.StartsAt.Date;
                    var startsAt = Status.DateTimes.Value.StartsAt;
                    var endsAt = startsAt.Date.AddDays(days).Add(Status.DateTimes.Value.EndsAt.TimeOfDay);
                    // With zero days and a current end time earlier than the start time, the end
                    // would fall before the start, so it is set to the start.
                    if (endsAt < startsAt)
                    {
                        endsAt = startsAt;
                    }
                    ChangeDateTimes(true, new EditorScheduleTerm(startsAt, endsAt));
                }
                else
                {
                    // Timed history keeps its start time and duration but moves to the current
                    // start date. Example: history from 14:00 to 15:30 with a current start on the
                    // 10th gives 10th 14:00 to 10th 15:30.
                    var startsAt = Status.DateTimes.Value.StartsAt.Date.Add(history.StartsAt.TimeOfDay);
                    var endsAt = startsAt.Add(history.EndsAt - history.StartsAt);
                    ChangeDateTimes(false, new EditorScheduleTerm(startsAt, endsAt));
                }

                // History reminders always replace the current ones, whereas templates skip this
                // step when their list is empty.
                ChangeReminders(history.Reminders.ToReminderSelections());
                return LogicResult.Success();
            }
        }
    }
}
