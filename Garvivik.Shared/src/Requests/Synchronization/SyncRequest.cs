/*
 * Bundles one sync upload: an array for each entity kind, plus single user, app and client
 * preference objects and the client info. No array property has an initializer, so any kind that
 * is not set stays null. Entity requests such as AnomalyRoutineRequest carry a plain id and
 * RequestProperty fields, so each element can describe one object with only some of its fields
 * specified.
 */
using JetBrains.Annotations;
using Garvivik.Shared.Media;
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class SyncRequest
    {
        /// <summary>
        /// Anomaly routine, stamp and schedule elements are all keyed by AnomalyRoutineId, so one
        /// routine id may appear in each of these three arrays.
        /// </summary>
        public AnomalyRoutineRequest[] AnomalyRoutines { get; set; }
        public AnomalyRoutineStampRequest[] AnomalyRoutineStamps { get; set; }
        public AnomalyScheduleRequest[] AnomalySchedules { get; set; }
        public AnomalyTaskRequest[] AnomalyTasks { get; set; }
        public AttachmentFileRequest[] AttachmentFiles { get; set; }
        public AttachmentFileSetRequest[] AttachmentFileSets { get; set; }
        public CalendarRequest[] Calendars { get; set; }
        public CalendarLabelDefinitionRequest[] CalendarLabelDefinitions { get; set; }
        public CalendarSetRequest[] CalendarSets { get; set; }
        public CalendarSetItemRequest[] CalendarSetItems { get; set; }
        public CalendarSetItemPositionRequest[] CalendarSetItemPositions { get; set; }
        public DailyReminderPreferenceRequest[] DailyReminderPreferences { get; set; }
        public DiarybookRequest[] Diarybooks { get; set; }
        public DiaryRequest[] Diaries { get; set; }
        public ExternalCalendarRequest[] ExternalCalendars { get; set; }
        public NotebookRequest[] Notebooks { get; set; }
        public NoteRequest[] Notes { get; set; }
        public NoteFolderRequest[] NoteFolders { get; set; }
        public ProjectRequest[] Projects { get; set; }
        public ProjectFolderRequest[] ProjectFolders { get; set; }
        public ProjectGlobalLabelDefinitionRequest[] ProjectGlobalLabelDefinitions { get; set; }
        /// <summary>
        /// Reminders are split into one array per owning kind, and anomaly routine reminders use
        /// their own AnomalyRoutineReminderId key.
        /// </summary>
        public ScheduleReminderRequest[] ScheduleReminders { get; set; }
        public TaskReminderRequest[] TaskReminders { get; set; }
        public RoutineReminderRequest[] RoutineReminders { get; set; }
        public AnomalyRoutineReminderRequest[] AnomalyRoutineReminders { get; set; }
        public RoutineRequest[] Routines { get; set; }
        public RoutineScheduleRequest[] RoutineSchedules { get; set; }
        public RoutineStampRequest[] RoutineStamps { get; set; }
        public RoutineTaskRequest[] RoutineTasks { get; set; }
        public RoutineTaskStatusRequest[] RoutineTaskStatuses { get; set; }
        public ScheduleRequest[] Schedules { get; set; }
        public ScheduleFamilyLabelRequest[] ScheduleFamilyLabels { get; set; }
        public ScheduleStampRequest[] ScheduleStamps { get; set; }
        public ScheduleTemplateRequest[] ScheduleTemplates { get; set; }
        public ScheduleTemplateLabelRequest[] ScheduleTemplateLabels { get; set; }
        public ScheduleTemplatePositionRequest[] ScheduleTemplatePositions { get; set; }
        public ScheduleTemplateReminderRequest[] ScheduleTemplateReminders { get; set; }
        public StandaloneStampRequest[] StandaloneStamps { get; set; }
        public TaskRequest[] Tasks { get; set; }
        public TaskFamilyLabelRequest[] TaskFamilyLabels { get; set; }
        public UserAttachmentFilePreferenceRequest[] UserAttachmentFilePreferences  { get; set; }
        public UserDefaultAllDayReminderPreferenceRequest[] UserDefaultAllDayReminderPreferences { get; set; }
        public UserDefaultCalendarLabelDefinitionPreferenceRequest[] UserDefaultCalendarLabelDefinitionPreferences { get; set; }
        public UserDefaultScheduleReminderPreferenceRequest[] UserDefaultScheduleReminderPreferences { get; set; }
        public UserExternalScheduleHistoryRequest[] UserExternalScheduleHistories { get; set; }
        public UserReadOnlyCalendarPreferenceRequest[] UserReadOnlyCalendarPreferences { get; set; }
        public UserRoutineFamilyPreferenceRequest[] UserRoutineFamilyPreferences { get; set; }
        public UserScheduleHistoryRequest[] UserScheduleHistories { get; set; }
        public UserStampHistoryRequest[] UserStampHistories  { get; set; }
        public UserStampSetPositionRequest[] UserStampSetPositions { get; set; }
        public UserTaskFamilyPositionRequest[] UserTaskFamilyPositions { get; set; }
        public UserTaskPreferenceRequest[] UserTaskPreferences { get; set; }

        /// <summary>
        /// These four are single objects rather than arrays, so a payload carries at most one of
        /// each, or null.
        /// </summary>
        public UserPreferenceRequest UserPreference { get; set; }
        public UserAppPreferenceRequest UserAppPreference { get; set; }
        public UserClientRequest UserClient { get; set; }
        public UserClientPreferenceRequest UserClientPreference { get; set; }
        /// <summary>
        /// Widget count metrics stay an array even within this group of single objects.
        /// </summary>
        public UserClientWidgetCountMetricsRequest[] UserClientWidgetCountMetrics { get; set; }
        /// <summary>
        /// ClientInfoRequest wraps each device field in RequestProperty, so any field can be left
        /// unspecified, and its ClientUpdatedAt is separate from the entity timestamps.
        /// </summary>
        public ClientInfoRequest Client { get; set; }
    }
}
