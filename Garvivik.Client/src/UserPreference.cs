/*
 * Holds one user's calendar and display settings as read-only reactive values, and builds the
 * user's seven special object ids from a keyed map. A UserPreference starts with default values in
 * every property. Refresh loads the stored record for its user id and copies each column into the
 * matching property, so callers call Refresh before reading. GetColorForHoliday reads the loaded
 * holiday mask to pick a color for a weekday. UserSpecialObjectIds is built once from a dictionary
 * and fails when any of its seven kinds is absent.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Garvivik.Client.Repositories;
using Garvivik.Client.Reactive;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client
{
    /// <summary>
    /// Each setting sits in a private writable property and is published through a read-only view,
    /// so in the shown code only Refresh changes the values.
    /// </summary>
    public sealed class UserPreference : IDisposable
    {
        private readonly UserId _userId;

        private readonly ReactiveProperty<DayOfWeeks> _headDayOfWeek = new();
        public IReadOnlyReactiveProperty<DayOfWeeks> HeadDayOfWeek => _headDayOfWeek;

        private readonly ReactiveProperty<InitialCalendarType> _initialCalendarType = new();
        public IReadOnlyReactiveProperty<InitialCalendarType> InitialCalendarType => _initialCalendarType;

        private readonly ReactiveProperty<MonthlyCalendarType> _monthlyCalendarType = new();
        public IReadOnlyReactiveProperty<MonthlyCalendarType> MonthlyCalendarType => _monthlyCalendarType;

        private readonly ReactiveProperty<bool> _showRokuyo = new();
        public IReadOnlyReactiveProperty<bool> ShowRokuyo => _showRokuyo;

        private readonly ReactiveProperty<CalendarType> _defaultCalendarType = new();
        public IReadOnlyReactiveProperty<CalendarType> DefaultCalendarType => _defaultCalendarType;

        private readonly ReactiveProperty<string> _defaultExternalCalendarKey = new();
        public IReadOnlyReactiveProperty<string> DefaultExternalCalendarKey => _defaultExternalCalendarKey;

        private readonly ReactiveProperty<DefaultScheduleType> _defaultScheduleType = new();
        public IReadOnlyReactiveProperty<DefaultScheduleType> DefaultScheduleType => _defaultScheduleType;

        private readonly ReactiveProperty<TasksVisibility> _tasksVisibility = new();
        public IReadOnlyReactiveProperty<TasksVisibility> TasksVisibility => _tasksVisibility;

        private readonly ReactiveProperty<CalendarEventAppearance> _alldayEventAppearance = new();
        public IReadOnlyReactiveProperty<CalendarEventAppearance> AlldayEventAppearance => _alldayEventAppearance;

        private readonly ReactiveProperty<CalendarEventAppearance> _normalEventAppearance = new();
        public IReadOnlyReactiveProperty<CalendarEventAppearance> NormalEventAppearance => _normalEventAppearance;

        private readonly ReactiveProperty<StampScheduleShowType> _stampScheduleShowType = new();
        public IReadOnlyReactiveProperty<StampScheduleShowType> StampScheduleShowType => _stampScheduleShowType;

        private readonly ReactiveProperty<DayOfWeeks> _holidayDayOfWeeks = new();
        public IReadOnlyReactiveProperty<DayOfWeeks> HolidayDayOfWeeks => _holidayDayOfWeeks;

        private readonly ReactiveProperty<string> _starredTaskListName = new();
        public IReadOnlyReactiveProperty<string> StarredTaskListName => _starredTaskListName;

        public UserPreference(UserId userId)
        {
            _userId = userId;
        }

        /// <summary>
        /// Reloads every setting from the local user database and returns the same instance, so
        /// construction and loading chain as new UserPreference(id).Refresh().
        /// </summary>
        public UserPreference Refresh()
        {
            using (var repo = DbRepositories.UserContext())
            {
                var data = repo.GetUserPreferenceOrNull(_userId);
                // A missing record throws before any property is written, so a failed call leaves
                // the earlier values in place, and the using block still disposes the repository.
                if (data == null)
                {
                    throw new UserContextInitializationException($"UserPreference をご用意できませんでした: レコードが見つかりません。");
                }

                // All thirteen settings are copied field by field, so a setting added to the
                // record type also needs a field above, a line here and a line in Dispose.
                _headDayOfWeek.Value = data.HeadDayOfWeek;
                _initialCalendarType.Value = data.InitialCalendarType;
                _showRokuyo.Value = data.ShowRokuyo;
                _monthlyCalendarType.Value = data.MonthlyCalendarType;
                _defaultCalendarType.Value = data.DefaultCalendarType;
                _defaultExternalCalendarKey.Value = data.DefaultExternalCalendarKey;
                _defaultScheduleType.Value = data.DefaultScheduleType;
                _tasksVisibility.Value = data.TasksVisibility;
                _alldayEventAppearance.Value = data.AlldayEventAppearance;
                _normalEventAppearance.Value = data.NormalEventAppearance;
                _stampScheduleShowType.Value = data.StampScheduleShowType;
                _holidayDayOfWeeks.Value = data.HolidayDayOfWeeks;
                _starredTaskListName.Value = data.StarredTaskListName;
            }
            return this;
        }

        /// <summary>
        /// Returns the holiday color for a weekday, or null when that weekday is not in the user's
        /// holiday mask.
        /// </summary>
        public Color? GetColorForHoliday(DayOfWeek dow)
        {
            // Masks the stored flags with the single flag for this weekday; e.g. with Saturday and
            // Sunday stored, Monday gives None and so null.
            if ((HolidayDayOfWeeks.Value & dow.ToDayOfWeeks()) == DayOfWeeks.None) return null;

            if (dow == DayOfWeek.Saturday) return KnownColors.Saturday;

            // Every holiday weekday other than Saturday gets the Sunday color, so a mask that also
            // holds Wednesday colors Wednesday like Sunday.
            return KnownColors.Sunday;
        }

        public void Dispose()
        {
            _headDayOfWeek.Dispose();
            _initialCalendarType.Dispose();
            _monthlyCalendarType.Dispose();
            _showRokuyo.Dispose();
            _defaultCalendarType.Dispose();
            _defaultExternalCalendarKey.Dispose();
            _defaultScheduleType.Dispose();
            _tasksVisibility.Dispose();
            _alldayEventAppearance.Dispose();
            _normalEventAppearance.Dispose();
            _stampScheduleShowType.Dispose();
            _holidayDayOfWeeks.Dispose();
            _starredTaskListName.Dispose();
        }
    }

    /// <summary>
    /// Read-only bundle of seven ids, each taken from one SpecialObjectReferenceType entry and
    /// narrowed to its own id type.
    /// </summary>
    public readonly struct UserSpecialObjectIds
    {
        public ClientCalendarId InboxCalendarId { get; }
        public ClientProjectFolderId SystemProjectFolderId { get; }
        public ClientProjectId InboxProjectId { get; }
        public ClientNoteFolderId InboxNoteFolderId { get; }
        public ClientNotebookId InboxNotebookId { get; }
        public ClientDiarybookId InboxDiarybookId { get; }
        public ClientCalendarSetId DefaultCalendarSetId { get; }

        /// <summary>
        /// The dictionary values are union ids that may hold any of the seven id kinds; keys beyond
        /// the seven read below are ignored.
        /// </summary>
        public UserSpecialObjectIds(IReadOnlyDictionary<SpecialObjectReferenceType, AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>> ids)
        {
            // 取得 looks a key up and throws UserContextInitializationException naming the missing
            // kind, so construction fails on the first absent entry instead of yielding a default
            // id.
            AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId> 取得(SpecialObjectReferenceType type)
            {
                if (!ids.ContainsKey(type))
                {
                    throw new UserContextInitializationException($"{nameof(UserSpecialObjectIds)} をご用意できませんでした: {type} のレコードが見つかりません。");
                }
                return ids[type];
            }

            // Each Cast uses the ClientObjectId selector for the expected kind to turn the union
            // into the concrete id type for its property.
            this.InboxCalendarId = 取得(SpecialObjectReferenceType.InboxCalendar).Cast(ClientObjectId.Calendar);
            this.SystemProjectFolderId = 取得(SpecialObjectReferenceType.SystemProjectFolder).Cast(ClientObjectId.ProjectFolder);
            this.InboxProjectId = 取得(SpecialObjectReferenceType.InboxProject).Cast(ClientObjectId.Project);
            this.InboxNoteFolderId = 取得(SpecialObjectReferenceType.InboxNoteFolder).Cast(ClientObjectId.NoteFolder);
            this.InboxNotebookId = 取得(SpecialObjectReferenceType.InboxNotebook).Cast(ClientObjectId.Notebook);
            this.InboxDiarybookId = 取得(SpecialObjectReferenceType.InboxDiarybook).Cast(ClientObjectId.Diarybook);
            this.DefaultCalendarSetId = 取得(SpecialObjectReferenceType.DefaultCalendarSet).Cast(ClientObjectId.CalendarSet);
        }
    }
}
