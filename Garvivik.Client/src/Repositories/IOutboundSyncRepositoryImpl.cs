/*
 * Declares the storage operations for a large set of client-side record kinds, grouped one block
 * per kind and sharing one shape. A typical block has a read by id with an ignoreDeleted flag, an
 * Insert and an Update overload taking the record object, and a physical delete by server-type id,
 * sometimes with a second overload taking the client-type id. It closes with a method that locates
 * the record by its client id and writes a server id and a SynchronizationState onto it. Some
 * kinds add reads keyed by a parent id, a repeat order, an attachment file set or a composite key
 * built with AnyOfObjectId. The interface also inherits IDbRepository and IDisposable, so callers
 * get those members too and should release an instance through Dispose when finished.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System;
using System.Collections.Immutable;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Because every record kind has its own Insert and Update overload, the compiler picks the
    /// overload from the argument's static type. A variable typed as a base class or object will
    /// therefore not bind to these methods. Adding a kind here means adding its whole block, and
    /// every implementing class must then provide all of those members before it compiles again.
    /// Any class implementing this contract must also provide Dispose, which comes from
    /// IDisposable.
    /// </summary>
    public interface IOutboundSyncRepositoryImpl : IDbRepository, IDisposable
    {
        /// <summary>
        /// Looks up a diary by its UserDate together with the client-side diarybook id. Unlike the
        /// reads below, its signature has no ignoreDeleted flag and no OrNull suffix. How deleted
        /// or absent diaries are treated is therefore fixed by the implementation, not chosen by
        /// the caller.
        /// </summary>
        DiaryData GetDiaryDataByDateAndDiarybookId(UserDate date, ClientDiarybookId diarybookId);

        /// <summary>
        /// Reads by the server-type AnomalyRoutineId. The caller's ignoreDeleted choice is passed
        /// straight in. The same flag appears on every ...OrNull read in this interface, so a
        /// caller can make one consistent choice across record kinds within a single pass.
        /// </summary>
        AnomalyRoutineData GetAnomalyRoutineDataOrNull(AnomalyRoutineId id, bool ignoreDeleted);

        /// <summary>
        /// Locates an anomaly routine record by the client-side id of its routine plus a
        /// RepeatOrder. The key shape lets one routine own several anomaly records, told apart by
        /// repeat order. RoutineTaskStatus further down is looked up by exactly the same pair.
        /// </summary>
        AnomalyRoutineData GetAnomalyRoutineDataByRoutineIdAndRepeatOrderOrNull(ClientRoutineId routineId, RepeatOrder repeatOrder, bool ignoreDeleted);

        /// <summary>
        /// The JetBrains NotNull attribute tells static analysis that null must not be passed. It
        /// is a marker only and adds no runtime check, so null protection depends on the
        /// implementation. The same attribute sits on every Insert and Update overload in this
        /// interface.
        /// </summary>
        void Insert([NotNull] AnomalyRoutineData data);

        void Update([NotNull] AnomalyRoutineData data);

        /// <summary>
        /// The first delete overload takes the server-type AnomalyRoutineId.
        /// </summary>
        void PhysicalDeleteAnomalyRoutine(AnomalyRoutineId id);

        /// <summary>
        /// The second delete overload takes the ClientAnomalyRoutineId. Because the two id types
        /// differ, C# selects between them at compile time. A caller holding only a client-side id
        /// can therefore address the record without first obtaining its server id.
        /// </summary>
        void PhysicalDeleteAnomalyRoutine(ClientAnomalyRoutineId id);

        /// <summary>
        /// Finds the anomaly routine by its client id and stores the given server id and state in a
        /// single call. For this kind it is the only member that takes both ids. It is therefore
        /// the one place where the link between a client record and its server identity is written,
        /// which is what later lets reads and deletes keyed by AnomalyRoutineId reach the record.
        /// </summary>
        void UpdateAnomalyRoutineServerIdAndSynchronizationState(ClientAnomalyRoutineId clientId, AnomalyRoutineId serverId, SynchronizationState state);


        /// <summary>
        /// Anomaly routine reminders follow the base pattern: read and delete by server id, id
        /// linking by client id. There is no client-id delete overload for this kind.
        /// </summary>
        AnomalyRoutineReminderData GetAnomalyRoutineReminderDataOrNull(AnomalyRoutineReminderId id, bool ignoreDeleted);

        void Insert([NotNull] AnomalyRoutineReminderData data);

        void Update([NotNull] AnomalyRoutineReminderData data);

        void PhysicalDeleteAnomalyRoutineReminder(AnomalyRoutineReminderId id);

        void UpdateAnomalyRoutineReminderServerIdAndSynchronizationState(ClientAnomalyRoutineReminderId clientId, AnomalyRoutineReminderId serverId, SynchronizationState state);


        /// <summary>
        /// Stamp records for anomaly routines have no id type of their own. They are read by
        /// ClientAnomalyRoutineId, deleted by AnomalyRoutineId, and linked with the same pair of
        /// routine ids. Each stamp is therefore addressed through the anomaly routine it belongs
        /// to, which allows at most one stamp per routine under this key.
        /// </summary>
        AnomalyRoutineStampData GetAnomalyRoutineStampDataOrNull(ClientAnomalyRoutineId id, bool ignoreDeleted);

        void Insert([NotNull] AnomalyRoutineStampData data);

        void Update([NotNull] AnomalyRoutineStampData data);

        void PhysicalDeleteAnomalyRoutineStamp(AnomalyRoutineId id);

        void UpdateAnomalyRoutineStampServerIdAndSynchronizationState(ClientAnomalyRoutineId clientId, AnomalyRoutineId serverId, SynchronizationState state);


        /// <summary>
        /// Like the stamp block above, anomaly schedules are read and linked through the owning
        /// anomaly routine's ids rather than through an id type of their own.
        /// </summary>
        AnomalyScheduleData GetAnomalyScheduleDataOrNull(ClientAnomalyRoutineId id, bool ignoreDeleted);

        void Insert([NotNull] AnomalyScheduleData data);

        void Update([NotNull] AnomalyScheduleData data);

        void PhysicalDeleteAnomalySchedule(AnomalyRoutineId id);

        void UpdateAnomalyScheduleServerIdAndSynchronizationState(ClientAnomalyRoutineId clientId, AnomalyRoutineId serverId, SynchronizationState state);


        /// <summary>
        /// Anomaly tasks also reuse the anomaly routine's client and server ids. One anomaly
        /// routine id therefore reaches its stamp, schedule and task records alike.
        /// </summary>
        AnomalyTaskData GetAnomalyTaskDataOrNull(ClientAnomalyRoutineId id, bool ignoreDeleted);

        void Insert([NotNull] AnomalyTaskData data);

        void Update([NotNull] AnomalyTaskData data);

        void PhysicalDeleteAnomalyTask(AnomalyRoutineId id);

        void UpdateAnomalyTaskServerIdAndSynchronizationState(ClientAnomalyRoutineId clientId, AnomalyRoutineId serverId, SynchronizationState state);


        /// <summary>
        /// Attachment files use their own id types, AttachmentFileId on the server side and
        /// ClientAttachmentFileId on the client side. They have the basic block only, with no
        /// secondary lookup.
        /// </summary>
        AttachmentFileData GetAttachmentFileDataOrNull(AttachmentFileId id, bool ignoreDeleted);

        void Insert([NotNull] AttachmentFileData data);

        void Update([NotNull] AttachmentFileData data);

        void PhysicalDeleteAttachmentFile(AttachmentFileId id);

        void UpdateAttachmentFileServerIdAndSynchronizationState(ClientAttachmentFileId clientId, AttachmentFileId serverId, SynchronizationState state);


        /// <summary>
        /// ClientAttachmentFileSetId is the key for the secondary reads on diaries, notes, routine
        /// schedules, routine tasks, schedules and tasks. Those reads find the owning record from a
        /// file set, in the opposite direction to this one.
        /// </summary>
        AttachmentFileSetData GetAttachmentFileSetDataOrNull(AttachmentFileSetId id, bool ignoreDeleted);

        void Insert([NotNull] AttachmentFileSetData data);

        void Update([NotNull] AttachmentFileSetData data);

        void PhysicalDeleteAttachmentFileSet(AttachmentFileSetId id);

        void UpdateAttachmentFileSetServerIdAndSynchronizationState(ClientAttachmentFileSetId clientId, AttachmentFileSetId serverId, SynchronizationState state);


        /// <summary>
        /// Calendars have the plain block: read, insert, update, delete by CalendarId, and id
        /// linking from ClientCalendarId.
        /// </summary>
        CalendarData GetCalendarDataOrNull(CalendarId id, bool ignoreDeleted);

        void Insert([NotNull] CalendarData data);

        void Update([NotNull] CalendarData data);

        void PhysicalDeleteCalendar(CalendarId id);

        void UpdateCalendarServerIdAndSynchronizationState(ClientCalendarId clientId, CalendarId serverId, SynchronizationState state);


        /// <summary>
        /// Calendar label definitions are referred to by client id in the calendar set item,
        /// schedule family label, schedule template label and default calendar label preference
        /// lookups.
        /// </summary>
        CalendarLabelDefinitionData GetCalendarLabelDefinitionDataOrNull(CalendarLabelDefinitionId id, bool ignoreDeleted);

        void Insert([NotNull] CalendarLabelDefinitionData data);

        void Update([NotNull] CalendarLabelDefinitionData data);

        void PhysicalDeleteCalendarLabelDefinition(CalendarLabelDefinitionId id);

        void UpdateCalendarLabelDefinitionServerIdAndSynchronizationState(ClientCalendarLabelDefinitionId clientId, CalendarLabelDefinitionId serverId, SynchronizationState state);


        /// <summary>
        /// Calendar sets are the parent key for both the calendar set item and the calendar set
        /// item position lookups that follow.
        /// </summary>
        CalendarSetData GetCalendarSetDataOrNull(CalendarSetId id, bool ignoreDeleted);

        void Insert([NotNull] CalendarSetData data);

        void Update([NotNull] CalendarSetData data);

        void PhysicalDeleteCalendarSet(CalendarSetId id);

        void UpdateCalendarSetServerIdAndSynchronizationState(ClientCalendarSetId clientId, CalendarSetId serverId, SynchronizationState state);


        CalendarSetItemData GetCalendarSetItemDataOrNull(CalendarSetItemId id, bool ignoreDeleted);

        /// <summary>
        /// Composite lookup made of a client calendar set id, a CalendarSetItemType and an
        /// AnyOfObjectId. The AnyOfObjectId can hold one of four id kinds. Three of them are
        /// client-side ids, while ReadOnlyCalendarId carries no Client prefix, so read-only
        /// calendars enter this key under that id type. The item type is passed alongside the id.
        /// </summary>
        CalendarSetItemData GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType, AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> itemId, bool ignoreDeleted);

        void Insert([NotNull] CalendarSetItemData data);

        void Update([NotNull] CalendarSetItemData data);

        void PhysicalDeleteCalendarSetItem(CalendarSetItemId id);

        /// <summary>
        /// The client-id delete overload. The server-id form on the line above takes
        /// CalendarSetItemId; the two differ only in the id type.
        /// </summary>
        void PhysicalDeleteCalendarSetItem(ClientCalendarSetItemId id);

        void UpdateCalendarSetItemServerIdAndSynchronizationState(ClientCalendarSetItemId clientId, CalendarSetItemId serverId, SynchronizationState state);


        CalendarSetItemPositionData GetCalendarSetItemPositionDataOrNull(CalendarSetItemPositionId id, bool ignoreDeleted);

        /// <summary>
        /// Uses the same three-part key as the calendar set item lookup. For any given set, item
        /// type and item id, the item and its position record can therefore be fetched with
        /// identical arguments.
        /// </summary>
        CalendarSetItemPositionData GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemIdOrNull(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType, AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> itemId, bool ignoreDeleted);

        void Insert([NotNull] CalendarSetItemPositionData data);

        void Update([NotNull] CalendarSetItemPositionData data);

        void PhysicalDeleteCalendarSetItemPosition(CalendarSetItemPositionId id);

        void PhysicalDeleteCalendarSetItemPosition(ClientCalendarSetItemPositionId id);

        void UpdateCalendarSetItemPositionServerIdAndSynchronizationState(ClientCalendarSetItemPositionId clientId, CalendarSetItemPositionId serverId, SynchronizationState state);


        DailyReminderPreferenceData GetDailyReminderPreferenceDataOrNull(DailyReminderPreferenceId id, bool ignoreDeleted);

        /// <summary>
        /// Keyed by a UserId together with a UserClientId. Each user can therefore hold one
        /// reminder preference per UserClientId value under this key.
        /// </summary>
        DailyReminderPreferenceData GetDailyReminderPreferenceDataByUserIdAndUserClientIdOrNull(UserId userId, UserClientId userClientId, bool ignoreDeleted);

        void Insert([NotNull] DailyReminderPreferenceData data);

        void Update([NotNull] DailyReminderPreferenceData data);

        void PhysicalDeleteDailyReminderPreference(DailyReminderPreferenceId id);

        void PhysicalDeleteDailyReminderPreference(ClientDailyReminderPreferenceId id);

        void UpdateDailyReminderPreferenceServerIdAndSynchronizationState(ClientDailyReminderPreferenceId clientId, DailyReminderPreferenceId serverId, SynchronizationState state);


        DiaryData GetDiaryDataOrNull(DiaryId id, bool ignoreDeleted);

        /// <summary>
        /// Finds the diary, if any, whose attachment file set has the given client id. The
        /// ignoreDeleted flag works as on the id-based read above it.
        /// </summary>
        DiaryData GetDiaryDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted);

        void Insert([NotNull] DiaryData data);

        void Update([NotNull] DiaryData data);

        void PhysicalDeleteDiary(DiaryId id);

        /// <summary>
        /// Unlike diarybooks below, diaries can also be deleted by ClientDiaryId.
        /// </summary>
        void PhysicalDeleteDiary(ClientDiaryId id);

        void UpdateDiaryServerIdAndSynchronizationState(ClientDiaryId clientId, DiaryId serverId, SynchronizationState state);


        DiarybookData GetDiarybookDataOrNull(DiarybookId id, bool ignoreDeleted);

        void Insert([NotNull] DiarybookData data);

        void Update([NotNull] DiarybookData data);

        void PhysicalDeleteDiarybook(DiarybookId id);

        /// <summary>
        /// Diarybooks have only the server-id delete. GetDiaryDataByDateAndDiarybookId at the top
        /// of the interface refers to them by client id.
        /// </summary>
        void UpdateDiarybookServerIdAndSynchronizationState(ClientDiarybookId clientId, DiarybookId serverId, SynchronizationState state);


        ExternalCalendarData GetExternalCalendarDataOrNull(ExternalCalendarId id, bool ignoreDeleted);

        void Insert([NotNull] ExternalCalendarData data);

        void Update([NotNull] ExternalCalendarData data);

        void PhysicalDeleteExternalCalendar(ExternalCalendarId id);

        /// <summary>
        /// External calendars appear by client id inside the AnyOfObjectId keys of the calendar set
        /// item and position lookups.
        /// </summary>
        void UpdateExternalCalendarServerIdAndSynchronizationState(ClientExternalCalendarId clientId, ExternalCalendarId serverId, SynchronizationState state);


        NoteData GetNoteDataOrNull(NoteId id, bool ignoreDeleted);

        /// <summary>
        /// Same reverse lookup from an attachment file set as the diary one, here for notes.
        /// </summary>
        NoteData GetNoteDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted);

        void Insert([NotNull] NoteData data);

        void Update([NotNull] NoteData data);

        void PhysicalDeleteNote(NoteId id);

        void PhysicalDeleteNote(ClientNoteId id);

        void UpdateNoteServerIdAndSynchronizationState(ClientNoteId clientId, NoteId serverId, SynchronizationState state);


        /// <summary>
        /// Notebooks and the note folders below have only the plain block.
        /// </summary>
        NotebookData GetNotebookDataOrNull(NotebookId id, bool ignoreDeleted);

        void Insert([NotNull] NotebookData data);

        void Update([NotNull] NotebookData data);

        void PhysicalDeleteNotebook(NotebookId id);

        void UpdateNotebookServerIdAndSynchronizationState(ClientNotebookId clientId, NotebookId serverId, SynchronizationState state);


        NoteFolderData GetNoteFolderDataOrNull(NoteFolderId id, bool ignoreDeleted);

        void Insert([NotNull] NoteFolderData data);

        void Update([NotNull] NoteFolderData data);

        void PhysicalDeleteNoteFolder(NoteFolderId id);

        void UpdateNoteFolderServerIdAndSynchronizationState(ClientNoteFolderId clientId, NoteFolderId serverId, SynchronizationState state);


        ProjectData GetProjectDataOrNull(ProjectId id, bool ignoreDeleted);

        void Insert([NotNull] ProjectData data);

        void Update([NotNull] ProjectData data);

        void PhysicalDeleteProject(ProjectId id);

        /// <summary>
        /// Projects have the plain block. Their ClientProjectId is one of the four id kinds the
        /// calendar set item key accepts.
        /// </summary>
        void UpdateProjectServerIdAndSynchronizationState(ClientProjectId clientId, ProjectId serverId, SynchronizationState state);


        ProjectFolderData GetProjectFolderDataOrNull(ProjectFolderId id, bool ignoreDeleted);

        void Insert([NotNull] ProjectFolderData data);

        void Update([NotNull] ProjectFolderData data);

        void PhysicalDeleteProjectFolder(ProjectFolderId id);

        void UpdateProjectFolderServerIdAndSynchronizationState(ClientProjectFolderId clientId, ProjectFolderId serverId, SynchronizationState state);


        /// <summary>
        /// Project global label definitions are referred to by client id in the task family label
        /// lookup, where they are passed as the projectLabelDefinitionId.
        /// </summary>
        ProjectGlobalLabelDefinitionData GetProjectGlobalLabelDefinitionDataOrNull(ProjectGlobalLabelDefinitionId id, bool ignoreDeleted);

        void Insert([NotNull] ProjectGlobalLabelDefinitionData data);

        void Update([NotNull] ProjectGlobalLabelDefinitionData data);

        void PhysicalDeleteProjectGlobalLabelDefinition(ProjectGlobalLabelDefinitionId id);

        void UpdateProjectGlobalLabelDefinitionServerIdAndSynchronizationState(ClientProjectGlobalLabelDefinitionId clientId, ProjectGlobalLabelDefinitionId serverId, SynchronizationState state);


        /// <summary>
        /// Routines have the plain block. ClientRoutineId also keys the routine schedule, stamp and
        /// task reads, along with several composite lookups.
        /// </summary>
        RoutineData GetRoutineDataOrNull(RoutineId id, bool ignoreDeleted);

        void Insert([NotNull] RoutineData data);

        void Update([NotNull] RoutineData data);

        void PhysicalDeleteRoutine(RoutineId id);

        void UpdateRoutineServerIdAndSynchronizationState(ClientRoutineId clientId, RoutineId serverId, SynchronizationState state);


        RoutineReminderData GetRoutineReminderDataOrNull(RoutineReminderId id, bool ignoreDeleted);

        void Insert([NotNull] RoutineReminderData data);

        void Update([NotNull] RoutineReminderData data);

        void PhysicalDeleteRoutineReminder(RoutineReminderId id);

        void UpdateRoutineReminderServerIdAndSynchronizationState(ClientRoutineReminderId clientId, RoutineReminderId serverId, SynchronizationState state);


        /// <summary>
        /// Routine schedules reuse their routine's ids. They are read by ClientRoutineId, deletable
        /// by either RoutineId or ClientRoutineId, and linked with that same pair.
        /// </summary>
        RoutineScheduleData GetRoutineScheduleDataOrNull(ClientRoutineId id, bool ignoreDeleted);

        RoutineScheduleData GetRoutineScheduleDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted);

        void Insert([NotNull] RoutineScheduleData data);

        void Update([NotNull] RoutineScheduleData data);

        void PhysicalDeleteRoutineSchedule(RoutineId id);

        void PhysicalDeleteRoutineSchedule(ClientRoutineId id);

        void UpdateRoutineScheduleServerIdAndSynchronizationState(ClientRoutineId clientId, RoutineId serverId, SynchronizationState state);


        /// <summary>
        /// Routine stamps are keyed by routine ids, the same way anomaly routine stamps are keyed
        /// by anomaly routine ids.
        /// </summary>
        RoutineStampData GetRoutineStampDataOrNull(ClientRoutineId id, bool ignoreDeleted);

        void Insert([NotNull] RoutineStampData data);

        void Update([NotNull] RoutineStampData data);

        void PhysicalDeleteRoutineStamp(RoutineId id);

        void UpdateRoutineStampServerIdAndSynchronizationState(ClientRoutineId clientId, RoutineId serverId, SynchronizationState state);


        /// <summary>
        /// Routine tasks share the routine's ids and also support the reverse lookup from an
        /// attachment file set.
        /// </summary>
        RoutineTaskData GetRoutineTaskDataOrNull(ClientRoutineId id, bool ignoreDeleted);

        RoutineTaskData GetRoutineTaskDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted);

        void Insert([NotNull] RoutineTaskData data);

        void Update([NotNull] RoutineTaskData data);

        void PhysicalDeleteRoutineTask(RoutineId id);

        void PhysicalDeleteRoutineTask(ClientRoutineId id);

        void UpdateRoutineTaskServerIdAndSynchronizationState(ClientRoutineId clientId, RoutineId serverId, SynchronizationState state);


        RoutineTaskStatusData GetRoutineTaskStatusDataOrNull(RoutineTaskStatusId id, bool ignoreDeleted);

        /// <summary>
        /// Finds a task status by the client routine id plus a RepeatOrder, matching the anomaly
        /// routine lookup near the top. Each status is therefore tied to one repetition of a
        /// routine.
        /// </summary>
        RoutineTaskStatusData GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull(ClientRoutineId routineId, RepeatOrder repeatOrder, bool ignoreDeleted);

        void Insert([NotNull] RoutineTaskStatusData data);

        void Update([NotNull] RoutineTaskStatusData data);

        void PhysicalDeleteRoutineTaskStatus(RoutineTaskStatusId id);

        void PhysicalDeleteRoutineTaskStatus(ClientRoutineTaskStatusId id);

        void UpdateRoutineTaskStatusServerIdAndSynchronizationState(ClientRoutineTaskStatusId clientId, RoutineTaskStatusId serverId, SynchronizationState state);


        ScheduleData GetScheduleDataOrNull(ScheduleId id, bool ignoreDeleted);

        /// <summary>
        /// Reverse attachment-file-set lookup for schedules. ClientScheduleId is also one of the id
        /// kinds in the schedule family label key.
        /// </summary>
        ScheduleData GetScheduleDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted);

        void Insert([NotNull] ScheduleData data);

        void Update([NotNull] ScheduleData data);

        void PhysicalDeleteSchedule(ScheduleId id);

        void PhysicalDeleteSchedule(ClientScheduleId id);

        void UpdateScheduleServerIdAndSynchronizationState(ClientScheduleId clientId, ScheduleId serverId, SynchronizationState state);


        ScheduleFamilyLabelData GetScheduleFamilyLabelDataOrNull(ScheduleFamilyLabelId id, bool ignoreDeleted);

        /// <summary>
        /// Four-part key made of a ScheduleFamilyType, an AnyOfObjectId holding a schedule, routine
        /// or anomaly routine client id, a calendar label definition client id, and the
        /// ignoreDeleted flag. Together these pick one label link for one member of the schedule
        /// family.
        /// </summary>
        ScheduleFamilyLabelData GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(ScheduleFamilyType scheduleFamilyType, AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> scheduleFamilyId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId, bool ignoreDeleted);

        void Insert([NotNull] ScheduleFamilyLabelData data);

        void Update([NotNull] ScheduleFamilyLabelData data);

        void PhysicalDeleteScheduleFamilyLabel(ScheduleFamilyLabelId id);

        void PhysicalDeleteScheduleFamilyLabel(ClientScheduleFamilyLabelId id);

        void UpdateScheduleFamilyLabelServerIdAndSynchronizationState(ClientScheduleFamilyLabelId clientId, ScheduleFamilyLabelId serverId, SynchronizationState state);


        ScheduleReminderData GetScheduleReminderDataOrNull(ScheduleReminderId id, bool ignoreDeleted);

        void Insert([NotNull] ScheduleReminderData data);

        void Update([NotNull] ScheduleReminderData data);

        void PhysicalDeleteScheduleReminder(ScheduleReminderId id);

        void UpdateScheduleReminderServerIdAndSynchronizationState(ClientScheduleReminderId clientId, ScheduleReminderId serverId, SynchronizationState state);


        /// <summary>
        /// Schedule stamps are addressed by the schedule's own client and server ids, with no stamp
        /// id type.
        /// </summary>
        ScheduleStampData GetScheduleStampDataOrNull(ClientScheduleId id, bool ignoreDeleted);

        void Insert([NotNull] ScheduleStampData data);

        void Update([NotNull] ScheduleStampData data);

        void PhysicalDeleteScheduleStamp(ScheduleId id);

        void UpdateScheduleStampServerIdAndSynchronizationState(ClientScheduleId clientId, ScheduleId serverId, SynchronizationState state);


        /// <summary>
        /// Schedule templates have the plain block. Their client id keys the template label lookup
        /// and the template position read below.
        /// </summary>
        ScheduleTemplateData GetScheduleTemplateDataOrNull(ScheduleTemplateId id, bool ignoreDeleted);

        void Insert([NotNull] ScheduleTemplateData data);

        void Update([NotNull] ScheduleTemplateData data);

        void PhysicalDeleteScheduleTemplate(ScheduleTemplateId id);

        void UpdateScheduleTemplateServerIdAndSynchronizationState(ClientScheduleTemplateId clientId, ScheduleTemplateId serverId, SynchronizationState state);


        ScheduleTemplateLabelData GetScheduleTemplateLabelDataOrNull(ScheduleTemplateLabelId id, bool ignoreDeleted);

        /// <summary>
        /// Looks up a template label by the pair of template client id and calendar label
        /// definition client id.
        /// </summary>
        ScheduleTemplateLabelData GetScheduleTemplateLabelDataByScheduleTemplateIdAndCalendarLabelDefinitionIdOrNull(ClientScheduleTemplateId scheduleTemplateId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId, bool ignoreDeleted);

        void Insert([NotNull] ScheduleTemplateLabelData data);

        void Update([NotNull] ScheduleTemplateLabelData data);

        void PhysicalDeleteScheduleTemplateLabel(ScheduleTemplateLabelId id);

        void PhysicalDeleteScheduleTemplateLabel(ClientScheduleTemplateLabelId id);

        void UpdateScheduleTemplateLabelServerIdAndSynchronizationState(ClientScheduleTemplateLabelId clientId, ScheduleTemplateLabelId serverId, SynchronizationState state);


        /// <summary>
        /// Template positions are read by ClientScheduleTemplateId and deleted by
        /// ScheduleTemplateId. Each position is therefore addressed through its template's ids.
        /// </summary>
        ScheduleTemplatePositionData GetScheduleTemplatePositionDataOrNull(ClientScheduleTemplateId id, bool ignoreDeleted);

        void Insert([NotNull] ScheduleTemplatePositionData data);

        void Update([NotNull] ScheduleTemplatePositionData data);

        void PhysicalDeleteScheduleTemplatePosition(ScheduleTemplateId id);

        void UpdateScheduleTemplatePositionServerIdAndSynchronizationState(ClientScheduleTemplateId clientId, ScheduleTemplateId serverId, SynchronizationState state);


        ScheduleTemplateReminderData GetScheduleTemplateReminderDataOrNull(ScheduleTemplateReminderId id, bool ignoreDeleted);

        void Insert([NotNull] ScheduleTemplateReminderData data);

        void Update([NotNull] ScheduleTemplateReminderData data);

        void PhysicalDeleteScheduleTemplateReminder(ScheduleTemplateReminderId id);

        void UpdateScheduleTemplateReminderServerIdAndSynchronizationState(ClientScheduleTemplateReminderId clientId, ScheduleTemplateReminderId serverId, SynchronizationState state);


        /// <summary>
        /// Standalone stamps carry their own StandaloneStampId, unlike the routine and schedule
        /// stamps, which borrow their owner's ids.
        /// </summary>
        StandaloneStampData GetStandaloneStampDataOrNull(StandaloneStampId id, bool ignoreDeleted);

        void Insert([NotNull] StandaloneStampData data);

        void Update([NotNull] StandaloneStampData data);

        void PhysicalDeleteStandaloneStamp(StandaloneStampId id);

        void UpdateStandaloneStampServerIdAndSynchronizationState(ClientStandaloneStampId clientId, StandaloneStampId serverId, SynchronizationState state);


        TaskData GetTaskDataOrNull(TaskId id, bool ignoreDeleted);

        /// <summary>
        /// Reverse attachment-file-set lookup for tasks.
        /// </summary>
        TaskData GetTaskDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted);

        void Insert([NotNull] TaskData data);

        void Update([NotNull] TaskData data);

        void PhysicalDeleteTask(TaskId id);

        void PhysicalDeleteTask(ClientTaskId id);

        void UpdateTaskServerIdAndSynchronizationState(ClientTaskId clientId, TaskId serverId, SynchronizationState state);


        TaskFamilyLabelData GetTaskFamilyLabelDataOrNull(TaskFamilyLabelId id, bool ignoreDeleted);

        /// <summary>
        /// Task family labels are found by a TaskFamilyType, an AnyOfObjectId holding a task,
        /// routine or anomaly routine client id, a ProjectLabelType, and a project global label
        /// definition client id.
        /// </summary>
        TaskFamilyLabelData GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(TaskFamilyType taskFamilyType, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId, ProjectLabelType labelType, ClientProjectGlobalLabelDefinitionId projectLabelDefinitionId, bool ignoreDeleted);

        void Insert([NotNull] TaskFamilyLabelData data);

        void Update([NotNull] TaskFamilyLabelData data);

        void PhysicalDeleteTaskFamilyLabel(TaskFamilyLabelId id);

        void PhysicalDeleteTaskFamilyLabel(ClientTaskFamilyLabelId id);

        void UpdateTaskFamilyLabelServerIdAndSynchronizationState(ClientTaskFamilyLabelId clientId, TaskFamilyLabelId serverId, SynchronizationState state);


        TaskReminderData GetTaskReminderDataOrNull(TaskReminderId id, bool ignoreDeleted);

        void Insert([NotNull] TaskReminderData data);

        void Update([NotNull] TaskReminderData data);

        void PhysicalDeleteTaskReminder(TaskReminderId id);

        void UpdateTaskReminderServerIdAndSynchronizationState(ClientTaskReminderId clientId, TaskReminderId serverId, SynchronizationState state);


        /// <summary>
        /// User app preferences are keyed by UserId for read and delete, with no separate client or
        /// server id type.
        /// </summary>
        UserAppPreferenceData GetUserAppPreferenceDataOrNull(UserId id, bool ignoreDeleted);

        void Insert([NotNull] UserAppPreferenceData data);

        void Update([NotNull] UserAppPreferenceData data);

        void PhysicalDeleteUserAppPreference(UserId id);

        /// <summary>
        /// Only the synchronization state is written, since the record has no server id to link.
        /// The parameter is named clientId but typed UserId.
        /// </summary>
        void UpdateUserAppPreferenceSynchronizationState(UserId clientId, SynchronizationState state);


        UserAttachmentFilePreferenceData GetUserAttachmentFilePreferenceDataOrNull(UserAttachmentFilePreferenceId id, bool ignoreDeleted);

        /// <summary>
        /// Looks up a preference by the pair of user id and client attachment file id.
        /// </summary>
        UserAttachmentFilePreferenceData GetUserAttachmentFilePreferenceDataByUserIdAndAttachmentFileIdOrNull(UserId userId, ClientAttachmentFileId attachmentFileId, bool ignoreDeleted);

        void Insert([NotNull] UserAttachmentFilePreferenceData data);

        void Update([NotNull] UserAttachmentFilePreferenceData data);

        void PhysicalDeleteUserAttachmentFilePreference(UserAttachmentFilePreferenceId id);

        void PhysicalDeleteUserAttachmentFilePreference(ClientUserAttachmentFilePreferenceId id);

        void UpdateUserAttachmentFilePreferenceServerIdAndSynchronizationState(ClientUserAttachmentFilePreferenceId clientId, UserAttachmentFilePreferenceId serverId, SynchronizationState state);


        UserDefaultAllDayReminderPreferenceData GetUserDefaultAllDayReminderPreferenceDataOrNull(UserDefaultAllDayReminderPreferenceId id, bool ignoreDeleted);

        void Insert([NotNull] UserDefaultAllDayReminderPreferenceData data);

        void Update([NotNull] UserDefaultAllDayReminderPreferenceData data);

        void PhysicalDeleteUserDefaultAllDayReminderPreference(UserDefaultAllDayReminderPreferenceId id);

        void UpdateUserDefaultAllDayReminderPreferenceServerIdAndSynchronizationState(ClientUserDefaultAllDayReminderPreferenceId clientId, UserDefaultAllDayReminderPreferenceId serverId, SynchronizationState state);


        UserDefaultCalendarLabelDefinitionPreferenceData GetUserDefaultCalendarLabelDefinitionPreferenceDataOrNull(UserDefaultCalendarLabelDefinitionPreferenceId id, bool ignoreDeleted);

        /// <summary>
        /// Three-part lookup made of a user, a DefaultCalendarLabelTarget and a client calendar
        /// label definition id.
        /// </summary>
        UserDefaultCalendarLabelDefinitionPreferenceData GetUserDefaultCalendarLabelDefinitionPreferenceDataByUserIdAndDefaultCalendarLabelTargetAndCalendarLabelDefinitionIdOrNull(UserId userId, DefaultCalendarLabelTarget defaultCalendarLabelTarget, ClientCalendarLabelDefinitionId calendarLabelDefinitionId, bool ignoreDeleted);

        void Insert([NotNull] UserDefaultCalendarLabelDefinitionPreferenceData data);

        void Update([NotNull] UserDefaultCalendarLabelDefinitionPreferenceData data);

        void PhysicalDeleteUserDefaultCalendarLabelDefinitionPreference(UserDefaultCalendarLabelDefinitionPreferenceId id);

        void PhysicalDeleteUserDefaultCalendarLabelDefinitionPreference(ClientUserDefaultCalendarLabelDefinitionPreferenceId id);

        void UpdateUserDefaultCalendarLabelDefinitionPreferenceServerIdAndSynchronizationState(ClientUserDefaultCalendarLabelDefinitionPreferenceId clientId, UserDefaultCalendarLabelDefinitionPreferenceId serverId, SynchronizationState state);


        UserDefaultScheduleReminderPreferenceData GetUserDefaultScheduleReminderPreferenceDataOrNull(UserDefaultScheduleReminderPreferenceId id, bool ignoreDeleted);

        void Insert([NotNull] UserDefaultScheduleReminderPreferenceData data);

        void Update([NotNull] UserDefaultScheduleReminderPreferenceData data);

        void PhysicalDeleteUserDefaultScheduleReminderPreference(UserDefaultScheduleReminderPreferenceId id);

        void UpdateUserDefaultScheduleReminderPreferenceServerIdAndSynchronizationState(ClientUserDefaultScheduleReminderPreferenceId clientId, UserDefaultScheduleReminderPreferenceId serverId, SynchronizationState state);


        UserExternalScheduleHistoryData GetUserExternalScheduleHistoryDataOrNull(UserExternalScheduleHistoryId id, bool ignoreDeleted);

        void Insert([NotNull] UserExternalScheduleHistoryData data);

        void Update([NotNull] UserExternalScheduleHistoryData data);

        void PhysicalDeleteUserExternalScheduleHistory(UserExternalScheduleHistoryId id);

        void UpdateUserExternalScheduleHistoryServerIdAndSynchronizationState(ClientUserExternalScheduleHistoryId clientId, UserExternalScheduleHistoryId serverId, SynchronizationState state);


        UserPreferenceData GetUserPreferenceDataOrNull(UserId id, bool ignoreDeleted);

        void Insert([NotNull] UserPreferenceData data);

        void Update([NotNull] UserPreferenceData data);

        void PhysicalDeleteUserPreference(UserId id);

        /// <summary>
        /// Like the app preference, the user preference is keyed by UserId and only its
        /// synchronization state can be written.
        /// </summary>
        void UpdateUserPreferenceSynchronizationState(UserId clientId, SynchronizationState state);


        UserReadOnlyCalendarPreferenceData GetUserReadOnlyCalendarPreferenceDataOrNull(UserReadOnlyCalendarPreferenceId id, bool ignoreDeleted);

        /// <summary>
        /// Keyed by ReadOnlyCalendarId, which has no client-side counterpart type in this
        /// interface.
        /// </summary>
        UserReadOnlyCalendarPreferenceData GetUserReadOnlyCalendarPreferenceDataByReadOnlyCalendarIdOrNull(ReadOnlyCalendarId readOnlyCalendarId, bool ignoreDeleted);

        void Insert([NotNull] UserReadOnlyCalendarPreferenceData data);

        void Update([NotNull] UserReadOnlyCalendarPreferenceData data);

        void PhysicalDeleteUserReadOnlyCalendarPreference(UserReadOnlyCalendarPreferenceId id);

        void PhysicalDeleteUserReadOnlyCalendarPreference(ClientUserReadOnlyCalendarPreferenceId id);

        void UpdateUserReadOnlyCalendarPreferenceServerIdAndSynchronizationState(ClientUserReadOnlyCalendarPreferenceId clientId, UserReadOnlyCalendarPreferenceId serverId, SynchronizationState state);


        UserRoutineFamilyPreferenceData GetUserRoutineFamilyPreferenceDataOrNull(UserRoutineFamilyPreferenceId id, bool ignoreDeleted);

        /// <summary>
        /// Uses a RoutineFamilyType with an AnyOfObjectId limited to routine and anomaly routine
        /// client ids. This is a two-member family, unlike the three-member task and schedule
        /// families.
        /// </summary>
        UserRoutineFamilyPreferenceData GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType routineFamilyType, AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> routineFamilyId, bool ignoreDeleted);

        void Insert([NotNull] UserRoutineFamilyPreferenceData data);

        void Update([NotNull] UserRoutineFamilyPreferenceData data);

        void PhysicalDeleteUserRoutineFamilyPreference(UserRoutineFamilyPreferenceId id);

        void PhysicalDeleteUserRoutineFamilyPreference(ClientUserRoutineFamilyPreferenceId id);

        void UpdateUserRoutineFamilyPreferenceServerIdAndSynchronizationState(ClientUserRoutineFamilyPreferenceId clientId, UserRoutineFamilyPreferenceId serverId, SynchronizationState state);


        UserScheduleHistoryData GetUserScheduleHistoryDataOrNull(UserScheduleHistoryId id, bool ignoreDeleted);

        void Insert([NotNull] UserScheduleHistoryData data);

        void Update([NotNull] UserScheduleHistoryData data);

        void PhysicalDeleteUserScheduleHistory(UserScheduleHistoryId id);

        void UpdateUserScheduleHistoryServerIdAndSynchronizationState(ClientUserScheduleHistoryId clientId, UserScheduleHistoryId serverId, SynchronizationState state);


        UserSpecialObjectReferenceData GetUserSpecialObjectReferenceDataOrNull(UserSpecialObjectReferenceId id, bool ignoreDeleted);

        /// <summary>
        /// Looks up by SpecialObjectReferenceType alone, with no user id parameter in the
        /// signature.
        /// </summary>
        UserSpecialObjectReferenceData GetUserSpecialObjectReferenceDataByObjectReferenceTypeOrNull(SpecialObjectReferenceType objectReferenceType, bool ignoreDeleted);

        void Insert([NotNull] UserSpecialObjectReferenceData data);

        void Update([NotNull] UserSpecialObjectReferenceData data);

        void PhysicalDeleteUserSpecialObjectReference(UserSpecialObjectReferenceId id);

        void PhysicalDeleteUserSpecialObjectReference(ClientUserSpecialObjectReferenceId id);

        /// <summary>
        /// Links the client id to a server id but, unlike the other blocks, takes no
        /// SynchronizationState.
        /// </summary>
        void UpdateUserSpecialObjectReferenceServerId(ClientUserSpecialObjectReferenceId clientId, UserSpecialObjectReferenceId serverId);


        UserStampHistoryData GetUserStampHistoryDataOrNull(UserStampHistoryId id, bool ignoreDeleted);

        /// <summary>
        /// Keyed by StampId. The stamp set position lookup below is keyed by StampSetId, and
        /// neither of these id types has a Client prefix.
        /// </summary>
        UserStampHistoryData GetUserStampHistoryDataByStampIdOrNull(StampId stampId, bool ignoreDeleted);

        void Insert([NotNull] UserStampHistoryData data);

        void Update([NotNull] UserStampHistoryData data);

        void PhysicalDeleteUserStampHistory(UserStampHistoryId id);

        void PhysicalDeleteUserStampHistory(ClientUserStampHistoryId id);

        void UpdateUserStampHistoryServerIdAndSynchronizationState(ClientUserStampHistoryId clientId, UserStampHistoryId serverId, SynchronizationState state);


        UserStampSetPositionData GetUserStampSetPositionDataOrNull(UserStampSetPositionId id, bool ignoreDeleted);

        UserStampSetPositionData GetUserStampSetPositionDataByStampSetIdOrNull(StampSetId stampSetId, bool ignoreDeleted);

        void Insert([NotNull] UserStampSetPositionData data);

        void Update([NotNull] UserStampSetPositionData data);

        void PhysicalDeleteUserStampSetPosition(UserStampSetPositionId id);

        void PhysicalDeleteUserStampSetPosition(ClientUserStampSetPositionId id);

        void UpdateUserStampSetPositionServerIdAndSynchronizationState(ClientUserStampSetPositionId clientId, UserStampSetPositionId serverId, SynchronizationState state);


        UserTaskFamilyPositionData GetUserTaskFamilyPositionDataOrNull(UserTaskFamilyPositionId id, bool ignoreDeleted);

        /// <summary>
        /// Uses the same task family key as the task family label lookup, minus the label parts, so
        /// it finds at most one position per task family member.
        /// </summary>
        UserTaskFamilyPositionData GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(TaskFamilyType taskFamilyType, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId, bool ignoreDeleted);

        void Insert([NotNull] UserTaskFamilyPositionData data);

        void Update([NotNull] UserTaskFamilyPositionData data);

        void PhysicalDeleteUserTaskFamilyPosition(UserTaskFamilyPositionId id);

        void PhysicalDeleteUserTaskFamilyPosition(ClientUserTaskFamilyPositionId id);

        void UpdateUserTaskFamilyPositionServerIdAndSynchronizationState(ClientUserTaskFamilyPositionId clientId, UserTaskFamilyPositionId serverId, SynchronizationState state);


        UserTaskPreferenceData GetUserTaskPreferenceDataOrNull(UserTaskPreferenceId id, bool ignoreDeleted);

        /// <summary>
        /// Finds the task preference attached to a task by the task's client id.
        /// </summary>
        UserTaskPreferenceData GetUserTaskPreferenceDataByTaskIdOrNull(ClientTaskId taskId, bool ignoreDeleted);

        void Insert([NotNull] UserTaskPreferenceData data);

        void Update([NotNull] UserTaskPreferenceData data);

        void PhysicalDeleteUserTaskPreference(UserTaskPreferenceId id);

        void PhysicalDeleteUserTaskPreference(ClientUserTaskPreferenceId id);

        /// <summary>
        /// The last block in the interface, following the same pattern as the others: read, two
        /// delete forms, and client-to-server id linking with state.
        /// </summary>
        void UpdateUserTaskPreferenceServerIdAndSynchronizationState(ClientUserTaskPreferenceId clientId, UserTaskPreferenceId serverId, SynchronizationState state);
    }
}
