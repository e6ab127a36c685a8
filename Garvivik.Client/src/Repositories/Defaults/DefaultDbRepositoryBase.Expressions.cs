using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase
    {
        #region Deleted At Check

        //-------------------------------------
        // AnomalyRoutine
        //-------------------------------------

        private static Expression<Func<AnomalyRoutineRealmObjectV1, bool>>? _anomalyRoutineDeletedAtCheck;

        //-------------------------------------
        // AnomalyRoutineReminder
        //-------------------------------------

        private static Expression<Func<AnomalyRoutineReminderRealmObjectV1, bool>>? _anomalyRoutineReminderDeletedAtCheck;

        //-------------------------------------
        // AnomalyTask
        //-------------------------------------

        private static Expression<Func<AnomalyTaskRealmObjectV1, bool>>? _anomalyTaskDeletedAtCheck;

        //-------------------------------------
        // AttachmentFile
        //-------------------------------------

        private static Expression<Func<AttachmentFileRealmObjectV1, bool>>? _attachmentFileDeletedAtCheck;

        //-------------------------------------
        // AttachmentFileSet
        //-------------------------------------

        private static Expression<Func<AttachmentFileSetRealmObjectV1, bool>>? _attachmentFileSetDeletedAtCheck;

        //-------------------------------------
        // Calendar
        //-------------------------------------

        private static Expression<Func<CalendarRealmObjectV1, bool>>? _calendarDeletedAtCheck;

        //-------------------------------------
        // CalendarLabelDefinition
        //-------------------------------------

        private static Expression<Func<CalendarLabelDefinitionRealmObjectV1, bool>>?
            _calendarLabelDefinitionDeletedAtCheck;

        //-------------------------------------
        // CalendarSet
        //-------------------------------------

        private static Expression<Func<CalendarSetRealmObjectV1, bool>>? _calendarSetDeletedAtCheck;

        //-------------------------------------
        // CalendarSetItem
        //-------------------------------------

        private static Expression<Func<CalendarSetItemRealmObjectV1, bool>>? _calendarSetItemDeletedAtCheck;

        //-------------------------------------
        // CalendarSetItemPosition
        //-------------------------------------

        private static Expression<Func<CalendarSetItemPositionRealmObjectV1, bool>>?
            _calendarSetItemPositionDeletedAtCheck;

        //-------------------------------------
        // DailyReminderPreference
        //-------------------------------------

        private static Expression<Func<DailyReminderPreferenceRealmObjectV1, bool>>?
            _dailyReminderPreferenceDeletedAtCheck;

        //-------------------------------------
        // Diary
        //-------------------------------------

        private static Expression<Func<DiaryRealmObjectV1, bool>>? _diaryDeletedAtCheck;

        //-------------------------------------
        // Diarybook
        //-------------------------------------

        private static Expression<Func<DiarybookRealmObjectV1, bool>>? _diarybookDeletedAtCheck;

        //-------------------------------------
        // ExternalCalendar
        //-------------------------------------

        private static Expression<Func<ExternalCalendarRealmObjectV1, bool>>? _externalCalendarDeletedAtCheck;

        //-------------------------------------
        // Note
        //-------------------------------------

        private static Expression<Func<NoteRealmObjectV1, bool>>? _noteDeletedAtCheck;

        //-------------------------------------
        // Notebook
        //-------------------------------------

        private static Expression<Func<NotebookRealmObjectV1, bool>>? _notebookDeletedAtCheck;

        //-------------------------------------
        // NoteFolder
        //-------------------------------------

        private static Expression<Func<NoteFolderRealmObjectV1, bool>>? _noteFolderDeletedAtCheck;

        //-------------------------------------
        // Project
        //-------------------------------------

        private static Expression<Func<ProjectRealmObjectV1, bool>>? _projectDeletedAtCheck;

        //-------------------------------------
        // ProjectFolder
        //-------------------------------------

        private static Expression<Func<ProjectFolderRealmObjectV1, bool>>? _projectFolderDeletedAtCheck;

        //-------------------------------------
        // ProjectGlobalLabelDefinition
        //-------------------------------------

        private static Expression<Func<ProjectGlobalLabelDefinitionRealmObjectV1, bool>>?
            _projectGlobalLabelDefinitionDeletedAtCheck;

        //-------------------------------------
        // Routine
        //-------------------------------------

        private static Expression<Func<RoutineRealmObjectV1, bool>>? _routineDeletedAtCheck;

        //-------------------------------------
        // RoutineReminder
        //-------------------------------------

        private static Expression<Func<RoutineReminderRealmObjectV1, bool>>? _routineReminderDeletedAtCheck;

        //-------------------------------------
        // RoutineSchedule
        //-------------------------------------

        private static Expression<Func<RoutineScheduleRealmObjectV1, bool>>? _routineScheduleDeletedAtCheck;

        //-------------------------------------
        // RoutineTask
        //-------------------------------------

        private static Expression<Func<RoutineTaskRealmObjectV1, bool>>? _routineTaskDeletedAtCheck;

        //-------------------------------------
        // RoutineTaskStatus
        //-------------------------------------

        private static Expression<Func<RoutineTaskStatusRealmObjectV1, bool>>? _routineTaskStatusDeletedAtCheck;

        //-------------------------------------
        // Schedule
        //-------------------------------------

        private static Expression<Func<ScheduleRealmObjectV1, bool>>? _scheduleDeletedAtCheck;

        //-------------------------------------
        // ScheduleFamilyLabel
        //-------------------------------------

        private static Expression<Func<ScheduleFamilyLabelRealmObjectV1, bool>>? _scheduleFamilyLabelDeletedAtCheck;

        //-------------------------------------
        // ScheduleReminder
        //-------------------------------------

        private static Expression<Func<ScheduleReminderRealmObjectV1, bool>>? _scheduleReminderDeletedAtCheck;

        //-------------------------------------
        // ScheduleTemplate
        //-------------------------------------

        private static Expression<Func<ScheduleTemplateRealmObjectV1, bool>>? _scheduleTemplateDeletedAtCheck;

        //-------------------------------------
        // ScheduleTemplateLabel
        //-------------------------------------

        private static Expression<Func<ScheduleTemplateLabelRealmObjectV1, bool>>? _scheduleTemplateLabelDeletedAtCheck;

        //-------------------------------------
        // ScheduleTemplatePosition
        //-------------------------------------

        private static Expression<Func<ScheduleTemplatePositionRealmObjectV1, bool>>?
            _scheduleTemplatePositionDeletedAtCheck;

        //-------------------------------------
        // ScheduleTemplateReminder
        //-------------------------------------

        private static Expression<Func<ScheduleTemplateReminderRealmObjectV1, bool>>?
            _scheduleTemplateReminderDeletedAtCheck;

        //-------------------------------------
        // StandaloneStamp
        //-------------------------------------

        private static Expression<Func<StandaloneStampRealmObjectV1, bool>>? _standaloneStampDeletedAtCheck;

        //-------------------------------------
        // Task
        //-------------------------------------

        private static Expression<Func<TaskRealmObjectV1, bool>>? _taskDeletedAtCheck;

        //-------------------------------------
        // TaskFamilyLabel
        //-------------------------------------

        private static Expression<Func<TaskFamilyLabelRealmObjectV1, bool>>? _taskFamilyLabelDeletedAtCheck;

        //-------------------------------------
        // TaskReminder
        //-------------------------------------

        private static Expression<Func<TaskReminderRealmObjectV1, bool>>? _taskReminderDeletedAtCheck;

        //-------------------------------------
        // User
        //-------------------------------------

        private static Expression<Func<UserRealmObjectV1, bool>>? _userDeletedAtCheck;

        //-------------------------------------
        // UserAppPreference
        //-------------------------------------

        private static Expression<Func<UserAppPreferenceRealmObjectV1, bool>>? _userAppPreferenceDeletedAtCheck;

        //-------------------------------------
        // UserAttachmentFilePreference
        //-------------------------------------

        private static Expression<Func<UserAttachmentFilePreferenceRealmObjectV1, bool>>?
            _userAttachmentFilePreferenceDeletedAtCheck;

        //-------------------------------------
        // UserClient
        //-------------------------------------

        private static Expression<Func<UserClientRealmObjectV1, bool>>? _userClientDeletedAtCheck;

        //-------------------------------------
        // UserClientWidgetCountMetrics
        //-------------------------------------

        private static Expression<Func<UserClientWidgetCountMetricsRealmObjectV1, bool>>?
            _userClientWidgetCountMetricsDeletedAtCheck;

        //-------------------------------------
        // UserDefaultAllDayReminderPreference
        //-------------------------------------

        private static Expression<Func<UserDefaultAllDayReminderPreferenceRealmObjectV1, bool>>?
            _userDefaultAllDayReminderPreferenceDeletedAtCheck;

        //-------------------------------------
        // UserDefaultCalendarLabelDefinitionPreference
        //-------------------------------------

        private static Expression<Func<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1, bool>>?
            _userDefaultCalendarLabelDefinitionPreferenceDeletedAtCheck;

        //-------------------------------------
        // UserDefaultScheduleReminderPreference
        //-------------------------------------

        private static Expression<Func<UserDefaultScheduleReminderPreferenceRealmObjectV1, bool>>?
            _userDefaultScheduleReminderPreferenceDeletedAtCheck;

        //-------------------------------------
        // UserExternalScheduleHistory
        //-------------------------------------

        private static Expression<Func<UserExternalScheduleHistoryRealmObjectV1, bool>>?
            _userExternalScheduleHistoryDeletedAtCheck;

        //-------------------------------------
        // UserPlanStatus
        //-------------------------------------

        private static Expression<Func<UserPlanStatusRealmObjectV1, bool>>? _userPlanStatusDeletedAtCheck;

        //-------------------------------------
        // UserPreference
        //-------------------------------------

        private static Expression<Func<UserPreferenceRealmObjectV1, bool>>? _userPreferenceDeletedAtCheck;

        //-------------------------------------
        // UserReadOnlyCalendarPreference
        //-------------------------------------

        private static Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, bool>>?
            _userReadOnlyCalendarPreferenceDeletedAtCheck;

        //-------------------------------------
        // UserRoutineFamilyPreference
        //-------------------------------------

        private static Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, bool>>?
            _userRoutineFamilyPreferenceDeletedAtCheck;

        //-------------------------------------
        // UserScheduleHistory
        //-------------------------------------

        private static Expression<Func<UserScheduleHistoryRealmObjectV1, bool>>? _userScheduleHistoryDeletedAtCheck;

        //-------------------------------------
        // UserSpecialObjectReference
        //-------------------------------------

        private static Expression<Func<UserSpecialObjectReferenceRealmObjectV1, bool>>?
            _userSpecialObjectReferenceDeletedAtCheck;

        //-------------------------------------
        // UserStampHistory
        //-------------------------------------

        private static Expression<Func<UserStampHistoryRealmObjectV1, bool>>? _userStampHistoryDeletedAtCheck;

        //-------------------------------------
        // UserStampSetPosition
        //-------------------------------------

        private static Expression<Func<UserStampSetPositionRealmObjectV1, bool>>? _userStampSetPositionDeletedAtCheck;

        //-------------------------------------
        // UserStampSetStatus
        //-------------------------------------

        private static Expression<Func<UserStampSetStatusRealmObjectV1, bool>>? _userStampSetStatusDeletedAtCheck;

        //-------------------------------------
        // UserTaskFamilyPosition
        //-------------------------------------

        private static Expression<Func<UserTaskFamilyPositionRealmObjectV1, bool>>?
            _userTaskFamilyPositionDeletedAtCheck;

        //-------------------------------------
        // UserTaskPreference
        //-------------------------------------

        private static Expression<Func<UserTaskPreferenceRealmObjectV1, bool>>? _userTaskPreferenceDeletedAtCheck;

        //-------------------------------------
        // UserThemeStatus
        //-------------------------------------

        private static Expression<Func<UserThemeStatusRealmObjectV1, bool>>? _userThemeStatusDeletedAtCheck;

        #endregion

        #region IdSelector

        //-------------------------------------
        // AnomalyRoutine
        //-------------------------------------

        private static Expression<Func<AnomalyRoutineRealmObjectV1, long>>? _anomalyRoutineIdSelector;

        //-------------------------------------
        // AnomalyRoutineReminder
        //-------------------------------------

        private static Expression<Func<AnomalyRoutineReminderRealmObjectV1, long>>?
            _anomalyRoutineReminderIdSelector;

        //-------------------------------------
        // AnomalyTask
        //-------------------------------------

        private static Expression<Func<AnomalyTaskRealmObjectV1, long>>? _anomalyTaskIdSelector;

        //-------------------------------------
        // AttachmentFile
        //-------------------------------------

        private static Expression<Func<AttachmentFileRealmObjectV1, long>>? _attachmentFileIdSelector;

        //-------------------------------------
        // AttachmentFileSet
        //-------------------------------------

        private static Expression<Func<AttachmentFileSetRealmObjectV1, long>>? _attachmentFileSetIdSelector;

        //-------------------------------------
        // Calendar
        //-------------------------------------

        private static Expression<Func<CalendarRealmObjectV1, long>>? _calendarIdSelector;

        //-------------------------------------
        // CalendarLabelDefinition
        //-------------------------------------

        private static Expression<Func<CalendarLabelDefinitionRealmObjectV1, long>>?
            _calendarLabelDefinitionIdSelector;

        //-------------------------------------
        // CalendarSet
        //-------------------------------------

        private static Expression<Func<CalendarSetRealmObjectV1, long>>? _calendarSetIdSelector;

        //-------------------------------------
        // CalendarSetItem
        //-------------------------------------

        private static Expression<Func<CalendarSetItemRealmObjectV1, long>>? _calendarSetItemIdSelector;

        //-------------------------------------
        // CalendarSetItemPosition
        //-------------------------------------

        private static Expression<Func<CalendarSetItemPositionRealmObjectV1, long>>?
            _calendarSetItemPositionIdSelector;

        //-------------------------------------
        // DailyReminderPreference
        //-------------------------------------

        private static Expression<Func<DailyReminderPreferenceRealmObjectV1, long>>?
            _dailyReminderPreferenceIdSelector;

        //-------------------------------------
        // Diary
        //-------------------------------------

        private static Expression<Func<DiaryRealmObjectV1, long>>? _diaryIdSelector;

        //-------------------------------------
        // Diarybook
        //-------------------------------------

        private static Expression<Func<DiarybookRealmObjectV1, long>>? _diarybookIdSelector;

        //-------------------------------------
        // ExternalCalendar
        //-------------------------------------

        private static Expression<Func<ExternalCalendarRealmObjectV1, long>>? _externalCalendarIdSelector;

        //-------------------------------------
        // Note
        //-------------------------------------

        private static Expression<Func<NoteRealmObjectV1, long>>? _noteIdSelector;

        //-------------------------------------
        // Notebook
        //-------------------------------------

        private static Expression<Func<NotebookRealmObjectV1, long>>? _notebookIdSelector;

        //-------------------------------------
        // NoteFolder
        //-------------------------------------

        private static Expression<Func<NoteFolderRealmObjectV1, long>>? _noteFolderIdSelector;

        //-------------------------------------
        // Project
        //-------------------------------------

        private static Expression<Func<ProjectRealmObjectV1, long>>? _projectIdSelector;

        //-------------------------------------
        // ProjectFolder
        //-------------------------------------

        private static Expression<Func<ProjectFolderRealmObjectV1, long>>? _projectFolderIdSelector;

        //-------------------------------------
        // ProjectGlobalLabelDefinition
        //-------------------------------------

        private static Expression<Func<ProjectGlobalLabelDefinitionRealmObjectV1, long>>?
            _projectGlobalLabelDefinitionIdSelector;

        //-------------------------------------
        // Routine
        //-------------------------------------

        private static Expression<Func<RoutineRealmObjectV1, long>>? _routineIdSelector;

        //-------------------------------------
        // RoutineReminder
        //-------------------------------------

        private static Expression<Func<RoutineReminderRealmObjectV1, long>>? _routineReminderIdSelector;

        //-------------------------------------
        // RoutineTask
        //-------------------------------------

        private static Expression<Func<RoutineTaskRealmObjectV1, long>>? _routineTaskIdSelector;

        //-------------------------------------
        // RoutineTaskStatus
        //-------------------------------------

        private static Expression<Func<RoutineTaskStatusRealmObjectV1, long>>? _routineTaskStatusIdSelector;

        //-------------------------------------
        // Schedule
        //-------------------------------------

        private static Expression<Func<ScheduleRealmObjectV1, long>>? _scheduleIdSelector;

        //-------------------------------------
        // ScheduleFamilyLabel
        //-------------------------------------

        private static Expression<Func<ScheduleFamilyLabelRealmObjectV1, long>>? _scheduleFamilyLabelIdSelector;

        //-------------------------------------
        // ScheduleReminder
        //-------------------------------------

        private static Expression<Func<ScheduleReminderRealmObjectV1, long>>? _scheduleReminderIdSelector;

        //-------------------------------------
        // ScheduleTemplate
        //-------------------------------------

        private static Expression<Func<ScheduleTemplateRealmObjectV1, long>>? _scheduleTemplateIdSelector;

        //-------------------------------------
        // ScheduleTemplateLabel
        //-------------------------------------

        private static Expression<Func<ScheduleTemplateLabelRealmObjectV1, long>>? _scheduleTemplateLabelIdSelector;

        //-------------------------------------
        // ScheduleTemplatePosition
        //-------------------------------------

        private static Expression<Func<ScheduleTemplatePositionRealmObjectV1, long>>?
            _scheduleTemplatePositionIdSelector;

        //-------------------------------------
        // ScheduleTemplateReminder
        //-------------------------------------

        private static Expression<Func<ScheduleTemplateReminderRealmObjectV1, long>>?
            _scheduleTemplateReminderIdSelector;

        //-------------------------------------
        // StandaloneStamp
        //-------------------------------------

        private static Expression<Func<StandaloneStampRealmObjectV1, long>>? _standaloneStampIdSelector;

        //-------------------------------------
        // Task
        //-------------------------------------

        private static Expression<Func<TaskRealmObjectV1, long>>? _taskIdSelector;

        //-------------------------------------
        // TaskFamilyLabel
        //-------------------------------------

        private static Expression<Func<TaskFamilyLabelRealmObjectV1, long>>? _taskFamilyLabelIdSelector;

        //-------------------------------------
        // TaskReminder
        //-------------------------------------

        private static Expression<Func<TaskReminderRealmObjectV1, long>>? _taskReminderIdSelector;

        //-------------------------------------
        // User
        //-------------------------------------

        private static Expression<Func<UserRealmObjectV1, int>>? _userIdSelector;

        //-------------------------------------
        // UserAppPreference
        //-------------------------------------

        private static Expression<Func<UserAppPreferenceRealmObjectV1, int>>? _userAppPreferenceIdSelector;

        //-------------------------------------
        // UserAttachmentFilePreference
        //-------------------------------------

        private static Expression<Func<UserAttachmentFilePreferenceRealmObjectV1, long>>?
            _userAttachmentFilePreferenceIdSelector;

        //-------------------------------------
        // UserClient
        //-------------------------------------

        private static Expression<Func<UserClientRealmObjectV1, long>>? _userClientIdSelector;

        //-------------------------------------
        // UserDefaultAllDayReminderPreference
        //-------------------------------------

        private static Expression<Func<UserDefaultAllDayReminderPreferenceRealmObjectV1, long>>?
            _userDefaultAllDayReminderPreferenceIdSelector;

        //-------------------------------------
        // UserDefaultCalendarLabelDefinitionPreference
        //-------------------------------------

        private static Expression<Func<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1, long>>?
            _userDefaultCalendarLabelDefinitionPreferenceIdSelector;

        //-------------------------------------
        // UserDefaultScheduleReminderPreference
        //-------------------------------------

        private static Expression<Func<UserDefaultScheduleReminderPreferenceRealmObjectV1, long>>?
            _userDefaultScheduleReminderPreferenceIdSelector;

        //-------------------------------------
        // UserExternalScheduleHistory
        //-------------------------------------

        private static Expression<Func<UserExternalScheduleHistoryRealmObjectV1, long>>?
            _userExternalScheduleHistoryIdSelector;

        //-------------------------------------
        // UserPlanStatus
        //-------------------------------------

        private static Expression<Func<UserPlanStatusRealmObjectV1, long>>? _userPlanStatusIdSelector;

        //-------------------------------------
        // UserPreference
        //-------------------------------------

        private static Expression<Func<UserPreferenceRealmObjectV1, int>>? _userPreferenceIdSelector;

        //-------------------------------------
        // UserReadOnlyCalendarPreference
        //-------------------------------------

        private static Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, long>>?
            _userReadOnlyCalendarPreferenceIdSelector;

        //-------------------------------------
        // UserRoutineFamilyPreference
        //-------------------------------------

        private static Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, long>>?
            _userRoutineFamilyPreferenceIdSelector;

        //-------------------------------------
        // UserScheduleHistory
        //-------------------------------------

        private static Expression<Func<UserScheduleHistoryRealmObjectV1, long>>? _userScheduleHistoryIdSelector;

        //-------------------------------------
        // UserSpecialObjectReference
        //-------------------------------------

        private static Expression<Func<UserSpecialObjectReferenceRealmObjectV1, long>>?
            _userSpecialObjectReferenceIdSelector;

        //-------------------------------------
        // UserStampHistory
        //-------------------------------------

        private static Expression<Func<UserStampHistoryRealmObjectV1, long>>? _userStampHistoryIdSelector;

        //-------------------------------------
        // UserStampSetPosition
        //-------------------------------------

        private static Expression<Func<UserStampSetPositionRealmObjectV1, long>>? _userStampSetPositionIdSelector;

        //-------------------------------------
        // UserStampSetStatus
        //-------------------------------------

        private static Expression<Func<UserStampSetStatusRealmObjectV1, long>>? _userStampSetStatusIdSelector;

        //-------------------------------------
        // UserTaskFamilyPosition
        //-------------------------------------

        private static Expression<Func<UserTaskFamilyPositionRealmObjectV1, long>>?
            _userTaskFamilyPositionIdSelector;

        //-------------------------------------
        // UserTaskPreference
        //-------------------------------------

        private static Expression<Func<UserTaskPreferenceRealmObjectV1, long>>? _userTaskPreferenceIdSelector;

        //-------------------------------------
        // UserThemeStatus
        //-------------------------------------

        private static Expression<Func<UserThemeStatusRealmObjectV1, long>>? _userThemeStatusIdSelector;

        #endregion
    }
}
