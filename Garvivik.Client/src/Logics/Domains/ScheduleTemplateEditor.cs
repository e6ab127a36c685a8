/*
 * Edits a schedule template through reactive properties that a view can bind to. The parameterless
 * constructor starts a new template: the inbox calendar, an all-day flag set to true, the next
 * hour as the time range, and no label or reminders. The id constructor runs it first and then
 * overwrites the fields from the stored bundle, which is kept in _original. IsDirty compares the
 * current values against that bundle. Save normalizes and validates the values, then either
 * updates the stored rows or inserts new ones inside a single repository transaction.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains
{
    public class ScheduleTemplateEditor : IDisposable
    {
        public ClientCalendarId CalendarId { get; }
    
        public ReactiveProperty<string> ScheduleTitle { get; }
        public ReactiveProperty<UserTime> StartTime { get; }
        public ReactiveProperty<UserTime> EndTime { get; }
        public ReactiveProperty<bool> IsAllDay { get; }
        public ReactiveProperty<string?> Comment { get; }
        public ReactiveProperty<string?> Location { get; }
        public IReadOnlyReactiveProperty<ClientCalendarLabelDefinitionId?> LabelDefinitionId { get; }
        public IReadOnlyReactiveProperty<string> LabelName { get; }
        public IReadOnlyReactiveProperty<Color> LabelColor { get; }

        /// <summary>
        /// Reminder choices for all-day mode, kept apart from the timed-mode list so that toggling
        /// IsAllDay does not lose either set of choices.
        /// </summary>
        public ReactiveProperty<ImmutableSortedSet<ReminderSelection>> AllDayReminders { get; }
        public ReactiveProperty<ImmutableSortedSet<ReminderSelection>> PeriodReminders { get; }
        /// <summary>
        /// The list that IsAllDay currently selects, which is either AllDayReminders or
        /// PeriodReminders; IsDirty, validation and Save read only this list.
        /// </summary>
        public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> Reminders { get; }

        public bool IsDirty
        {
            get
            {
                // The first active label row counts as the stored label; with no bundle, or no
                // active row, the comparison is against null.
                var originalLabelDefinitionId = _original?.Labels.FirstOrDefault(x => x.IsActive)?.CalendarLabelDefinitionId;
                // Null and empty titles count as equal here, so a new editor with an untouched
                // title is not dirty because of the title.
                if ((ScheduleTitle.Value ?? "") != (_original?.Template.ScheduleTitle ?? ""))
                {
                    return true;
                }
                // With no bundle the baseline is all-day, the same as the constructor default.
                if (IsAllDay.Value != (_original?.Template.IsAllDay ?? true))
                {
                    return true;
                }
                // This block is reached only when both the current and the stored values are
                // timed, so _original is non-null at this point; a new editor switched to timed
                // mode has already returned true above.
                if (!IsAllDay.Value)
                {
                    Logger.Assert(_original != null, "");
                    if (StartTime.Value != _original!.Template.StartTime || EndTime.Value != _original.Template.EndTime)
                    {
                        return true;
                    }
                }
                // Reminders are compared as sets of selected margins, so order and unselected
                // entries do not matter; selected {30, 10} against stored {10, 30} is not a
                // change.
                return ScheduleTitle.Value != _original?.Template.ScheduleTitle ||
                    (Comment.Value ?? "") != (_original?.Template.Comment ?? "") ||
                    (Location.Value ?? "") != (_original?.Template.Location ?? "") ||
                    LabelDefinitionId.Value != originalLabelDefinitionId ||
                    !Reminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes).IsSameSet(_original?.Reminders.Select(x => x.MarginMinutes) ?? Array.Empty<MarginMinutes>());
            }
        }

        public IReadOnlyReactiveProperty<bool> CanSave { get; }

        /// <summary>
        /// The stored bundle loaded by the id constructor; null means Save takes the insert path.
        /// </summary>
        private readonly ScheduleTemplateDataBundle? _original;
        private readonly ClientScheduleTemplateId? _templateId;
        /// <summary>
        /// The single source for LabelDefinitionId, LabelName and LabelColor, which are all
        /// projected from it; it is set only through UpdateLabel.
        /// </summary>
        private readonly ReactiveProperty<CalendarLabel?> _label = new(null);

        public ScheduleTemplateEditor()
        {
            // The default time range is the next hour of today in user time; it stays in place
            // whenever a template is all-day or lacks stored times.
            var (startTime, endTime) = DateTimeUtil.NextHourInDay(GarvivikApplication.Current.Clock.Now().UserTime);
            _templateId = null;
            CalendarId = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendar.Id;

            ScheduleTitle = new ReactiveProperty<string>();
            StartTime = new ReactiveProperty<UserTime>(startTime);
            EndTime = new ReactiveProperty<UserTime>(endTime);
            IsAllDay = new ReactiveProperty<bool>(true);
            Comment = new ReactiveProperty<string?>();
            Location = new ReactiveProperty<string?>();
            LabelDefinitionId = new ReactiveProperty<ClientCalendarLabelDefinitionId?>(null);

            AllDayReminders = new ReactiveProperty<ImmutableSortedSet<ReminderSelection>>(
                ImmutableSortedSet<ReminderSelection>.Empty);
            PeriodReminders = new ReactiveProperty<ImmutableSortedSet<ReminderSelection>>(
                ImmutableSortedSet<ReminderSelection>.Empty);
            // CombineLatest emits again whenever any of the three inputs changes, so Reminders
            // follows IsAllDay toggles and edits to either list.
            Reminders = Observable.CombineLatest(
                    IsAllDay,
                    AllDayReminders,
                    PeriodReminders,
                    (x, y, z) => x ? y : z)
                .ToReadOnlyReactiveProperty();

            CanSave = new ReactiveProperty<bool>(true);

            // This replaces the plain property created a few lines above, so the label id follows
            // _label from here on.
            LabelDefinitionId = _label.Select(x => x?.Id).ToReadOnlyReactiveProperty();
            // Without a label, the name and color fall back to the template's undefined values.
            LabelName = _label.Select(x => x != null ? x.Name : ScheduleTemplate.UndefinedName).ToReadOnlyReactiveProperty();
            LabelColor = _label.Select(x => x?.Color ?? ScheduleTemplate.UndefinedColor).ToReadOnlyReactiveProperty();
        }

        public ScheduleTemplateEditor(ClientScheduleTemplateId id)
            : this()
        {
            _templateId = id;
            using var repo = DbRepositories.ScheduleTemplateEdit();
            _original = repo.GetTemplateFromId(id);
            // The title is copied as stored; a null stored title reaches the property despite the
            // null-forgiving operator.
            ScheduleTitle.Value = _original.Template.ScheduleTitle!;
            // A stored null for the all-day flag is treated as all-day, matching the default.
            IsAllDay.Value = _original.Template.IsAllDay ?? true;
            if (!IsAllDay.Value)
            {
                // Stored times are used only when both are present; otherwise the next-hour
                // defaults from the base constructor remain.
                if (_original.Template.StartTime != null && _original.Template.EndTime != null)
                {
                    StartTime.Value = _original.Template.StartTime.Value;
                    EndTime.Value = _original.Template.EndTime.Value;
                }
            }
            Comment.Value = _original.Template.Comment;
            Location.Value = _original.Template.Location;
            // UpdateLabel discards a stored label that no longer exists or that belongs to another
            // calendar, which leaves the editor without a label.
            UpdateLabel(_original.Labels.FirstOrDefault(x => x.IsActive)?.CalendarLabelDefinitionId);

            // Stored reminders fill only the list for the stored mode; the other list stays empty
            // until the user fills it.
            if (IsAllDay.Value)
            {
                AllDayReminders.Value =
                    _original.Reminders.Select(x => new ReminderSelection(x.MarginMinutes, true)).ToImmutableSortedSet();
            }
            else
            {
                PeriodReminders.Value =
                    _original.Reminders.Select(x => new ReminderSelection(x.MarginMinutes, true)).ToImmutableSortedSet();
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns the first failure: title, location, comment
        /// text, time order, comment length, duplicate reminders, then reminder values.
        /// </summary>
        private LogicResult ValidateScheduleTemplate(ScheduleDisplayTexts displayTexts)
        {
            var r1 = GeneralValidator.ValidateText(ScheduleTitle.Value, displayTexts.Title, TextValidationType.Text);
            if (!r1.IsSucceeded)
            {
                return r1;
            }

            var r2 = GeneralValidator.ValidateText(Location.Value, displayTexts.Location, TextValidationType.Text);
            if (!r2.IsSucceeded)
            {
                return r2;
            }

            var r3 = GeneralValidator.ValidateText(Comment.Value, displayTexts.Comment, TextValidationType.MediumText);
            if (!r3.IsSucceeded)
            {
                return r3;
            }

            // Equal start and end times pass; only a start after the end fails, and only in timed
            // mode.
            if (!IsAllDay.Value && StartTime.Value > EndTime.Value)
            {
                return LogicResult.Failure($"{displayTexts.StartsAt}は{displayTexts.EndsAt}より後にはできません。");
            }

            const int commentLengthLimit = 20 * 1000;
            // The comparison is lifted over a nullable length, so a null comment passes, and a
            // comment of exactly 20000 characters passes as well.
            if (commentLengthLimit < Comment.Value?.Length)
            {
                return LogicResult.Failure($"{displayTexts.Comment}が文字数制限を超えています。");
            }

            // Only selected reminders count; two selected entries with a 10-minute margin give an
            // array length of 2 against a distinct count of 1, so validation fails.
            var set = Reminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes).ToArray();
            if (set.Length != set.Distinct().Count())
            {
                return LogicResult.Failure($"同じ時間に複数の{displayTexts.Reminder}は設定できません。");
            }

            // Each margin is checked against the current mode, since the values allowed for
            // all-day and timed reminders can differ.
            if (set.Any(x => !x.Validate(IsAllDay.Value).IsSucceeded))
            {
                return LogicResult.Failure($"{displayTexts.Reminder}に使用できない値が含まれています。");
            }

            return LogicResult.Success();
        }

        /// <summary>
        /// The label is accepted only if it is known to the loaded calendar set and belongs to this
        /// editor's calendar; anything else, including null, clears it.
        /// </summary>
        public void UpdateLabel(ClientCalendarLabelDefinitionId? id)
        {
            if (id != null &&
                GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarLabels.TryGetValue(id.Value, out var label)
                && label.CalendarId == CalendarId)
            {
                _label.Value = label;
            }
            else
            {
                _label.Value = null;
            }
        }

        /// <summary>
        /// Returns a failure without opening a repository when validation fails; otherwise the
        /// stored rows change only through the transaction, which is completed at the end.
        /// </summary>
        public LogicResult Save()
        {
            var nowTime = GarvivikApplication.Current.Clock.Now();
            // Empty strings are written back to the properties as null before validation, so bound
            // views also see the normalized values.
            if (ScheduleTitle.Value == "")
            {
                ScheduleTitle.Value = null;
            }
            if (Comment.Value == "")
            {
                Comment.Value = null;
            }
            if (Location.Value == "")
            {
                Location.Value = null;
            }

            // Only the start and end captions are given here; the other display texts are passed
            // as null.
            var r = ValidateScheduleTemplate(new ScheduleDisplayTexts(null, "開始時刻", "終了時刻", null, null, null, null));
            if (!r.IsSucceeded)
            {
                return r;
            }

            using var repo = DbRepositories.ScheduleTemplateEditWithTransaction();
            if (_original != null)
            {
                var id = _original.Template.ScheduleTemplateId;
                // The bundle is read again inside the transaction instead of reusing _original, so
                // the row updates below act on the current stored state.
                var bundle = repo.GetTemplateFromId(id);

                var template = bundle.Template;
                // The calendar is set to the inbox calendar on every save, whatever the template
                // held before.
                template.CalendarId = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendar.Id;
                template.TemplateTitle = ScheduleTitle.Value ?? "";
                template.ScheduleTitle = ScheduleTitle.Value;
                // All-day templates store no times, so StartTime and EndTime are kept only in the
                // editor.
                template.StartTime = IsAllDay.Value ? null : StartTime.Value;
                template.EndTime = IsAllDay.Value ? null : EndTime.Value;
                template.IsAllDay = IsAllDay.Value;
                template.Comment = Comment.Value;
                template.Location = Location.Value;
                template.ClientUpdatedAt = nowTime.ClientDateTime;
                repo.Update(template);

                var labelDic = bundle.Labels.ToDictionary(x => x.CalendarLabelDefinitionId);
                var selectedLabelDefinitionId = LabelDefinitionId.Value;
                var activeLabel = labelDic.Values.FirstOrDefault(x => x.IsActive);
                // The label rows change only when the active label differs from the selection. For
                // example, active A with selection B deactivates A and activates B, and a null
                // selection only deactivates A.
                if (activeLabel == null
                        ? selectedLabelDefinitionId != null
                        : activeLabel.CalendarLabelDefinitionId != selectedLabelDefinitionId)
                {
                    foreach (var data in labelDic.Values.Where(x => x.IsActive))
                    {
                        data.IsActive = false;
                        data.ClientUpdatedAt = nowTime.ClientDateTime;
                        repo.Update(data);
                    }
                    if (selectedLabelDefinitionId != null)
                    {
                        // An existing row for the chosen label is reactivated; a new row is
                        // inserted only when this template never had that label.
                        if (labelDic.TryGetValue(selectedLabelDefinitionId.Value, out var data))
                        {
                            data.IsActive = true;
                            data.ClientUpdatedAt = nowTime.ClientDateTime;
                            repo.Update(data);
                        }
                        else
                        {
                            data = new ScheduleTemplateLabelData
                            {
                                ScheduleTemplateId = id,
                                CalendarLabelDefinitionId = selectedLabelDefinitionId.Value,
                                IsActive = true,
                                ClientCreatedAt = nowTime.ClientDateTime,
                                ClientUpdatedAt = nowTime.ClientDateTime,
                                ClientDeletedAt = null,
                            };
                            repo.Insert(data);
                        }
                    }
                }

                // Every row of a margin that has more than one row is deleted; for stored margins
                // 10, 10 and 30, both rows for 10 go. This also keeps the ToDictionary call below
                // free of duplicate keys.
                var toRemove = bundle.Reminders
                    .ToLookup(x => x.MarginMinutes)
                    .Where(x => 1 < x.Count())
                    .SelectMany(x => x)
                    .ToArray();
                foreach (var reminderData in toRemove)
                {
                    repo.Delete(reminderData.ScheduleTemplateReminderId, nowTime.ClientDateTime);
                }

                var reminderDic = bundle.Reminders
                    .Except(toRemove)
                    .ToDictionary(x => x.MarginMinutes);
                // Deletes the rows whose margin is not selected now. The lookup goes through the
                // sorted set's comparer, using a probe built with the IsSelected flag set to
                // false.
                foreach (var pair in reminderDic
                             .Where(x => !Reminders.Value.TryGetValue(new ReminderSelection(x.Key, false), out var y) || !y.IsSelected))
                {
                    repo.Delete(pair.Value.ScheduleTemplateReminderId, nowTime.ClientDateTime);
                }

                foreach (var margin in Reminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes)
                             .Distinct())
                {
                    // Reuses the existing row for a margin and clears its ClientDeletedAt; a
                    // margin whose rows were all removed as duplicates gets a new row here.
                    if (reminderDic.TryGetValue(margin, out var oldData))
                    {
                        oldData.ClientUpdatedAt = nowTime.ClientDateTime;
                        oldData.ClientDeletedAt = null;
                        repo.Update(oldData);
                    }
                    else
                    {
                        oldData = new ScheduleTemplateReminderData
                        {
                            ScheduleTemplateId = id,
                            MarginMinutes = margin,
                            ClientCreatedAt = nowTime.ClientDateTime,
                            ClientUpdatedAt = nowTime.ClientDateTime,
                            ClientDeletedAt = null,
                        };
                        repo.Insert(oldData);
                    }
                }
            }
            else
            {
                var template = new ScheduleTemplateData
                {
                    CalendarId = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendar.Id,
                    UserId = GarvivikApplication.Current.UserContext.UserId,
                    TemplateTitle = ScheduleTitle.Value ?? "",
                    ScheduleTitle = ScheduleTitle.Value,
                    StartTime = IsAllDay.Value ? null : StartTime.Value,
                    EndTime = IsAllDay.Value ? null : EndTime.Value,
                    IsAllDay = IsAllDay.Value,
                    DefaultColor = null,
                    Comment = Comment.Value,
                    Location = Location.Value,
                    ClientCreatedAt = nowTime.ClientDateTime,
                    ClientUpdatedAt = nowTime.ClientDateTime,
                    ClientDeletedAt = null,
                };
                // The id returned by Insert links the position, label and reminder rows inserted
                // below to this template.
                var id = repo.Insert(template);

                var position = new ScheduleTemplatePositionData
                {
                    ScheduleTemplateId = id,
                    Position = (repo.GetMaxPosition() ?? 0) + 1,
                    ClientCreatedAt = nowTime.ClientDateTime,
                    ClientUpdatedAt = nowTime.ClientDateTime,
                    ClientDeletedAt = null,
                };
                repo.Insert(position);

                if (LabelDefinitionId.Value is { } d)
                {
                    var label = new ScheduleTemplateLabelData
                    {
                        ScheduleTemplateId = id,
                        CalendarLabelDefinitionId = d,
                        IsActive = true,
                        ClientCreatedAt = nowTime.ClientDateTime,
                        ClientUpdatedAt = nowTime.ClientDateTime,
                        ClientDeletedAt = null,
                    };
                    repo.Insert(label);
                }

                // No Distinct is needed here, because validation has already rejected duplicate
                // selected margins.
                foreach (var selection in Reminders.Value.Where(x => x.IsSelected))
                {
                    var reminder = new ScheduleTemplateReminderData
                    {
                        ScheduleTemplateId = id,
                        MarginMinutes = selection.MarginMinutes,
                        ClientCreatedAt = nowTime.ClientDateTime,
                        ClientUpdatedAt = nowTime.ClientDateTime,
                        ClientDeletedAt = null,
                    };
                    repo.Insert(reminder);
                }
            }
            // Reached only after every insert, update and delete above has been issued.
            repo.CompleteTransaction();
            return LogicResult.Success();
        }

        public void Dispose()
        {
        }
    }
}
