/*
 * Carries one synchronization result: for each synced record kind, a StandardMultiRecordResponse
 * whose Updated array holds that kind's records, plus single user-level records, the attachment
 * quota, plan status, and stamp set and theme statuses. The wrapper's generic constraint requires
 * every wrapped type to derive from SynchronizationResponseBase, so each of these records carries
 * client created, updated and deleted times. UserPlanStatusResponse, declared after SyncResponse,
 * groups the user's current, valid and previous plans.
 */
using System.Collections.Generic;
using Garvivik.Shared.Responses.Commerce;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class SyncResponse
    {
        /// <summary>
        /// A null wrapper and a wrapper with an empty Updated array are different values, so code
        /// reading any of these collection properties must handle both.
        /// </summary>
        public StandardMultiRecordResponse<AnomalyRoutineResponse> AnomalyRoutines { get; set; }
        public StandardMultiRecordResponse<AnomalyRoutineStampResponse> AnomalyRoutineStamps { get; set; }
        public StandardMultiRecordResponse<AnomalyScheduleResponse> AnomalySchedules { get; set; }
        public StandardMultiRecordResponse<AnomalyTaskResponse> AnomalyTasks { get; set; }
        /// <summary>
        /// Attachment files and file sets arrive here as synced records, while their monthly quota
        /// arrives separately in AttachmentFileQuota.
        /// </summary>
        public StandardMultiRecordResponse<AttachmentFileResponse> AttachmentFiles { get; set; }
        public StandardMultiRecordResponse<AttachmentFileSetResponse> AttachmentFileSets { get; set; }
        /// <summary>
        /// The calendar group covers calendars, label definitions, sets, set items and set item
        /// positions; CreateUserResponse sends the same types except set items as plain arrays.
        /// </summary>
        public StandardMultiRecordResponse<CalendarResponse> Calendars { get; set; }
        public StandardMultiRecordResponse<CalendarLabelDefinitionResponse> CalendarLabelDefinitions { get; set; }
        public StandardMultiRecordResponse<CalendarSetResponse> CalendarSets { get; set; }
        public StandardMultiRecordResponse<CalendarSetItemResponse> CalendarSetItems { get; set; }
        public StandardMultiRecordResponse<CalendarSetItemPositionResponse> CalendarSetItemPositions { get; set; }
        public StandardMultiRecordResponse<DailyReminderPreferenceResponse> DailyReminderPreferences { get; set; }
        public StandardMultiRecordResponse<DiarybookResponse> Diarybooks { get; set; }
        public StandardMultiRecordResponse<DiaryResponse> Diaries { get; set; }
        public StandardMultiRecordResponse<ExternalCalendarResponse> ExternalCalendars { get; set; }
        public StandardMultiRecordResponse<NotebookResponse> Notebooks { get; set; }
        public StandardMultiRecordResponse<NoteResponse> Notes { get; set; }
        public StandardMultiRecordResponse<NoteFolderResponse> NoteFolders { get; set; }
        public StandardMultiRecordResponse<ProjectResponse> Projects { get; set; }
        public StandardMultiRecordResponse<ProjectFolderResponse> ProjectFolders { get; set; }
        public StandardMultiRecordResponse<ProjectGlobalLabelDefinitionResponse> ProjectGlobalLabelDefinitions { get; set; }
        /// <summary>
        /// Reminders are split by owner into separate collections for schedules, tasks, routines
        /// and anomaly routines, with schedule template reminders listed further down.
        /// </summary>
        public StandardMultiRecordResponse<ScheduleReminderResponse> ScheduleReminders { get; set; }
        public StandardMultiRecordResponse<TaskReminderResponse> TaskReminders { get; set; }
        public StandardMultiRecordResponse<RoutineReminderResponse> RoutineReminders { get; set; }
        public StandardMultiRecordResponse<AnomalyRoutineReminderResponse> AnomalyRoutineReminders { get; set; }
        /// <summary>
        /// Routine records are split into the routine itself and its schedules, stamps, tasks and
        /// task statuses, and each part has an anomaly counterpart where one is declared above.
        /// </summary>
        public StandardMultiRecordResponse<RoutineResponse> Routines { get; set; }
        public StandardMultiRecordResponse<RoutineScheduleResponse> RoutineSchedules { get; set; }
        public StandardMultiRecordResponse<RoutineStampResponse> RoutineStamps { get; set; }
        public StandardMultiRecordResponse<RoutineTaskResponse> RoutineTasks { get; set; }
        public StandardMultiRecordResponse<RoutineTaskStatusResponse> RoutineTaskStatuses { get; set; }
        /// <summary>
        /// Schedule records come with their family labels and stamps, and schedule templates come
        /// with their labels, positions and reminders.
        /// </summary>
        public StandardMultiRecordResponse<ScheduleResponse> Schedules { get; set; }
        public StandardMultiRecordResponse<ScheduleFamilyLabelResponse> ScheduleFamilyLabels { get; set; }
        public StandardMultiRecordResponse<ScheduleStampResponse> ScheduleStamps { get; set; }
        public StandardMultiRecordResponse<ScheduleTemplateResponse> ScheduleTemplates { get; set; }
        public StandardMultiRecordResponse<ScheduleTemplateLabelResponse> ScheduleTemplateLabels { get; set; }
        public StandardMultiRecordResponse<ScheduleTemplatePositionResponse> ScheduleTemplatePositions { get; set; }
        public StandardMultiRecordResponse<ScheduleTemplateReminderResponse> ScheduleTemplateReminders { get; set; }
        public StandardMultiRecordResponse<StandaloneStampResponse> StandaloneStamps { get; set; }
        public StandardMultiRecordResponse<TaskResponse> Tasks { get; set; }
        public StandardMultiRecordResponse<TaskFamilyLabelResponse> TaskFamilyLabels { get; set; }
        /// <summary>
        /// The User collections hold per-user preferences, histories and positions; they pass
        /// through the same wrapper as content records and so carry client timestamps too.
        /// </summary>
        public StandardMultiRecordResponse<UserAttachmentFilePreferenceResponse> UserAttachmentFilePreferences { get; set; }
        public StandardMultiRecordResponse<UserDefaultAllDayReminderPreferenceResponse> UserDefaultAllDayReminderPreferences { get; set; }
        public StandardMultiRecordResponse<UserDefaultCalendarLabelDefinitionPreferenceResponse> UserDefaultCalendarLabelDefinitionPreferences { get; set; }
        public StandardMultiRecordResponse<UserDefaultScheduleReminderPreferenceResponse> UserDefaultScheduleReminderPreferences { get; set; }
        public StandardMultiRecordResponse<UserExternalScheduleHistoryResponse> UserExternalScheduleHistories { get; set; }
        public StandardMultiRecordResponse<UserReadOnlyCalendarPreferenceResponse> UserReadOnlyCalendarPreferences { get; set; }
        public StandardMultiRecordResponse<UserRoutineFamilyPreferenceResponse> UserRoutineFamilyPreferences { get; set; }
        public StandardMultiRecordResponse<UserScheduleHistoryResponse> UserScheduleHistories { get; set; }
        public StandardMultiRecordResponse<UserSpecialObjectReferenceResponse> UserSpecialObjectReferences { get; set; }
        public StandardMultiRecordResponse<UserStampHistoryResponse> UserStampHistories { get; set; }
        public StandardMultiRecordResponse<UserStampSetPositionResponse> UserStampSetPositions { get; set; }
        public StandardMultiRecordResponse<UserTaskFamilyPositionResponse> UserTaskFamilyPositions { get; set; }
        public StandardMultiRecordResponse<UserTaskPreferenceResponse> UserTaskPreferences { get; set; }

        /// <summary>
        /// These three are single objects rather than wrapped collections, matching the same three
        /// properties in CreateUserResponse.
        /// </summary>
        public UserResponse User { get; set; }
        public UserPreferenceResponse UserPreference { get; set; }
        public UserAppPreferenceResponse UserAppPreference { get; set; }

        /// <summary>
        /// The quota is a plain snapshot with used size, quota size and reset time, and does not
        /// derive from SynchronizationResponseBase.
        /// </summary>
        public AttachmentQuotaResponse AttachmentFileQuota { get; set; }

        public UserPlanStatusResponse UserPlanStatus { get; set; }
        /// <summary>
        /// These three status lists are typed as IReadOnlyList rather than arrays or the sync
        /// wrapper.
        /// </summary>
        public IReadOnlyList<BuiltinStampSetStatusResponse> BuiltinStampSets { get; set; }
        public IReadOnlyList<StampSetStatusResponse> UserStampSetStatuses { get; set; }
        public IReadOnlyList<ThemeStatusResponse> UserThemeStatuses { get; set; }
    }

    /// <summary>
    /// The user's plan state: the current plan, the valid plans, the previous plan, and a flag
    /// saying whether an expiration process should be raised.
    /// </summary>
    public class UserPlanStatusResponse
    {
        public PlanStatusResponse CurrentPlan { get; set; }
        /// <summary>
        /// ValidPlans is an array that can hold several plans, while CurrentPlan and PreviousPlan
        /// are single values.
        /// </summary>
        public PlanStatusResponse[] ValidPlans { get; set; }
        public PlanStatusResponse PreviousPlan { get; set; }

        public bool ShouldRaiseExpirationProcess { get; set; }
    }
}
