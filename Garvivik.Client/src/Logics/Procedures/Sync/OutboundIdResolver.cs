/*
 * Translates server-side object ids into the ids the client stores locally. Each id's local record
 * is looked up through IOutboundSyncRepositoryImpl and the client id is read from it. The
 * single-id methods at the bottom each make one repository call and return null when no record
 * comes back. The composite overloads at the top take a union of server ids plus an enum saying
 * which kind it holds, call the matching single-id method, and wrap its answer into the
 * corresponding client union. The class holds no state; everything it reads comes from the
 * repository passed on each call.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using System;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDに、主に送信時点で解決するクラスです。
    /// </summary>
    public static class OutboundIdResolver
    {
        #region 複合的なID

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static AnyOfObjectId<ClientProjectFolderId, ClientProjectId>? ResolveServerAnyOfObjectIdOrNull(AnyOfObjectId<ProjectFolderId, ProjectId> serverId, ProjectAttributes matchKey, IOutboundSyncRepositoryImpl repository)
        {
            // Any matchKey carrying the Child flag resolves as a project, even if other flags
            // are also set. Every other value, including one with no flags, is read as a project
            // folder, so matchKey must agree with the kind actually held in serverId.
            if (matchKey.HasFlag(ProjectAttributes.Child))
                return ResolveServerProjectIdOrNull(serverId.Cast(ObjectId.Project), repository, false).Select(x => new AnyOfObjectId<ClientProjectFolderId, ClientProjectId>(x));
            else
                return ResolveServerProjectFolderIdOrNull(serverId.Cast(ObjectId.ProjectFolder), repository, false).Select(x => new AnyOfObjectId<ClientProjectFolderId, ClientProjectId>(x));
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>? ResolveServerAnyOfObjectIdOrNull(AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId> serverId, CalendarSetItemType matchKey, IOutboundSyncRepositoryImpl repository)
        {
            // The branch is chosen by matchKey alone, and serverId is then cast to the kind that
            // branch expects, so a key that disagrees with the held id is not caught here. Every
            // lookup in this overload passes false for nullIfDeleted, whereas the single-id
            // methods forward whatever the caller gives.
            switch (matchKey)
            {
                // A label definition is looked up, and the resolved client id is carried by Select
                // into the first slot of the four-way client union.
                case CalendarSetItemType.CalendarLabel: return ResolveServerCalendarLabelDefinitionIdOrNull(serverId.Cast(ObjectId.CalendarLabelDefinition), repository, false).Select(x => new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(x));
                // External calendars have their own lookup, and the result goes into the second
                // slot of the client union.
                case CalendarSetItemType.ExternalCalendar: return ResolveServerExternalCalendarIdOrNull(serverId.Cast(ObjectId.ExternalCalendar), repository, false).Select(x => new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(x));
                // Project ids use the same lookup as the project-folder overload above, so both
                // overloads give a project the same client id.
                case CalendarSetItemType.Project: return ResolveServerProjectIdOrNull(serverId.Cast(ObjectId.Project), repository, false).Select(x => new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(x));
                // Read-only calendars use the same id type on both sides, so the server id is cast
                // and returned directly with no repository lookup. This branch therefore never
                // yields null, even when nothing about that calendar is stored locally.
                case CalendarSetItemType.ReadOnlyCalendar: return new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(serverId.Cast(ObjectId.ReadOnlyCalendar));
                // Reached for values outside the four named kinds, such as an integer cast to the
                // enum; the offending value is carried in the exception.
                default: throw new ArgumentOutOfRangeException(nameof(matchKey), matchKey, null);
            }
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>? ResolveServerAnyOfObjectIdOrNull(AnyOfObjectId<ScheduleId, RoutineId, AnomalyRoutineId> serverId, ScheduleFamilyType matchKey, IOutboundSyncRepositoryImpl repository)
        {
            // Normal, Routine and Anomaly each map to their own lookup and fill the matching slot
            // of the three-way client union; every lookup passes false for nullIfDeleted, and a
            // mismatched matchKey is not detected.
            switch (matchKey)
            {
                case ScheduleFamilyType.Normal: return ResolveServerScheduleIdOrNull(serverId.Cast(ObjectId.Schedule), repository, false).Select(x => new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(x));
                // Routine ids resolve through the same method used by the task-family and
                // routine-family overloads, so all three agree on a routine's client id.
                case ScheduleFamilyType.Routine: return ResolveServerRoutineIdOrNull(serverId.Cast(ObjectId.Routine), repository, false).Select(x => new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(x));
                case ScheduleFamilyType.Anomaly: return ResolveServerAnomalyRoutineIdOrNull(serverId.Cast(ObjectId.AnomalyRoutine), repository, false).Select(x => new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(x));
                // Any value outside the three named kinds ends here instead of returning null.
                default: throw new ArgumentOutOfRangeException(nameof(matchKey), matchKey, null);
            }
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>? ResolveServerAnyOfObjectIdOrNull(AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId> serverId, TaskFamilyType matchKey, IOutboundSyncRepositoryImpl repository)
        {
            // Dispatch works like the schedule overload, except the first slot holds a task and
            // two further enum members cannot be resolved at all.
            switch (matchKey)
            {
                // Task ids have their own lookup; false is passed for nullIfDeleted as in the
                // other composite overloads.
                case TaskFamilyType.Normal: return ResolveServerTaskIdOrNull(serverId.Cast(ObjectId.Task), repository, false).Select(x => new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(x));
                case TaskFamilyType.Routine: return ResolveServerRoutineIdOrNull(serverId.Cast(ObjectId.Routine), repository, false).Select(x => new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(x));
                // Anomaly routines share ResolveServerAnomalyRoutineIdOrNull with the schedule and
                // routine-family overloads.
                case TaskFamilyType.Anomaly: return ResolveServerAnomalyRoutineIdOrNull(serverId.Cast(ObjectId.AnomalyRoutine), repository, false).Select(x => new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(x));
                // This kind, and AnomalySubtask below, has no mapping to a client id. Both
                // throw NotSupportedException rather than returning null, so callers cannot
                // mistake them for a missing local copy.
                case TaskFamilyType.RoutineSubtask: throw new NotSupportedException("このバージョンでは対応していません。");
                case TaskFamilyType.AnomalySubtask: throw new NotSupportedException("このバージョンでは対応していません。");
                // Unnamed enum values throw ArgumentOutOfRangeException, which is distinct from
                // the NotSupportedException raised for the named subtask kinds.
                default: throw new ArgumentOutOfRangeException(nameof(matchKey), matchKey, null);
            }
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>? ResolveServerAnyOfObjectIdOrNull(AnyOfObjectId<RoutineId, AnomalyRoutineId> serverId, RoutineFamilyType matchKey, IOutboundSyncRepositoryImpl repository)
        {
            // Only the two non-subtask kinds resolve, each into its own slot of the two-way client
            // union.
            switch (matchKey)
            {
                // This uses the same routine lookup as the schedule and task overloads, with
                // nullIfDeleted fixed to false.
                case RoutineFamilyType.Routine: return ResolveServerRoutineIdOrNull(serverId.Cast(ObjectId.Routine), repository, false).Select(x => new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(x));
                case RoutineFamilyType.Anomaly: return ResolveServerAnomalyRoutineIdOrNull(serverId.Cast(ObjectId.AnomalyRoutine), repository, false).Select(x => new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(x));
                // The subtask kinds have no mapping to a client id.
                // Both throw instead of returning null.
                case RoutineFamilyType.RoutineSubtask: throw new NotSupportedException("このバージョンでは対応していません。");
                case RoutineFamilyType.AnomalySubtask: throw new NotSupportedException("このバージョンでは対応していません。");
                // Values outside the four named kinds are rejected here.
                default: throw new ArgumentOutOfRangeException(nameof(matchKey), matchKey, null);
            }
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>? ResolveServerAnyOfObjectIdOrNull(AnyOfObjectId<CalendarId, ProjectFolderId, ProjectId, NoteFolderId, NotebookId, DiarybookId, CalendarSetId> serverId, SpecialObjectReferenceType matchKey, IOutboundSyncRepositoryImpl repository)
        {
            // Each special reference kind names exactly one target type, and the case picks both
            // the cast and the lookup for it; all seven lookups pass false for nullIfDeleted. For
            // example, an InboxProject key must arrive with a project id, because the id is cast
            // to a project before lookup.
            switch (matchKey)
            {
                // The inbox calendar is resolved as an ordinary calendar and placed in the first
                // slot of the seven-way client union.
                case SpecialObjectReferenceType.InboxCalendar: return ResolveServerCalendarIdOrNull(serverId.Cast(ObjectId.Calendar), repository, false).Select(x => new AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>(x));
                // This project folder lookup is the same one used by the project-folder overload
                // at the top of the class.
                case SpecialObjectReferenceType.SystemProjectFolder: return ResolveServerProjectFolderIdOrNull(serverId.Cast(ObjectId.ProjectFolder), repository, false).Select(x => new AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>(x));
                case SpecialObjectReferenceType.InboxProject: return ResolveServerProjectIdOrNull(serverId.Cast(ObjectId.Project), repository, false).Select(x => new AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>(x));
                // Note folders and notebooks use separate lookups, so InboxNoteFolder must come
                // with a note folder id and InboxNotebook with a notebook id.
                case SpecialObjectReferenceType.InboxNoteFolder: return ResolveServerNoteFolderIdOrNull(serverId.Cast(ObjectId.NoteFolder), repository, false).Select(x => new AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>(x));
                case SpecialObjectReferenceType.InboxNotebook: return ResolveServerNotebookIdOrNull(serverId.Cast(ObjectId.Notebook), repository, false).Select(x => new AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>(x));
                case SpecialObjectReferenceType.InboxDiarybook: return ResolveServerDiarybookIdOrNull(serverId.Cast(ObjectId.Diarybook), repository, false).Select(x => new AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>(x));
                // Calendar sets are reached only through this case among the composite overloads.
                case SpecialObjectReferenceType.DefaultCalendarSet: return ResolveServerCalendarSetIdOrNull(serverId.Cast(ObjectId.CalendarSet), repository, false).Select(x => new AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>(x));
                // Any value not among the seven named references throws instead of yielding null.
                default: throw new ArgumentOutOfRangeException(nameof(matchKey), matchKey, null);
            }
        }

        #endregion

        #region 単独のオブジェクトID

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientAnomalyRoutineId? ResolveServerAnomalyRoutineIdOrNull(AnomalyRoutineId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // One repository call does all the work. The local record for the server id is
            // fetched, and the null-conditional read returns null when no record comes back,
            // otherwise the record's client-side id. nullIfDeleted is forwarded unchanged, so the
            // caller decides how deleted records are treated; the composite overloads above always
            // pass false.
            return repository.GetAnomalyRoutineDataOrNull(serverId, nullIfDeleted)?.AnomalyRoutineId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientAttachmentFileId? ResolveServerAttachmentFileIdOrNull(AttachmentFileId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // No composite overload in this class routes to this lookup, so callers reach it
            // directly and choose nullIfDeleted themselves.
            return repository.GetAttachmentFileDataOrNull(serverId, nullIfDeleted)?.AttachmentFileId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientAttachmentFileSetId? ResolveServerAttachmentFileSetIdOrNull(AttachmentFileSetId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // As with single attachment files, attachment file sets are resolved only through this
            // direct call, never by a composite overload here.
            return repository.GetAttachmentFileSetDataOrNull(serverId, nullIfDeleted)?.AttachmentFileSetId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientCalendarId? ResolveServerCalendarIdOrNull(CalendarId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Reached from the special-reference overload for InboxCalendar, where nullIfDeleted
            // is always false.
            return repository.GetCalendarDataOrNull(serverId, nullIfDeleted)?.CalendarId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientCalendarLabelDefinitionId? ResolveServerCalendarLabelDefinitionIdOrNull(CalendarLabelDefinitionId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Used by the calendar-set item overload for CalendarLabel; the client id comes from
            // the fetched record, not from the server id.
            return repository.GetCalendarLabelDefinitionDataOrNull(serverId, nullIfDeleted)?.CalendarLabelDefinitionId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientCalendarSetId? ResolveServerCalendarSetIdOrNull(CalendarSetId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Used by the special-reference overload for DefaultCalendarSet, and otherwise called
            // directly.
            return repository.GetCalendarSetDataOrNull(serverId, nullIfDeleted)?.CalendarSetId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientDiarybookId? ResolveServerDiarybookIdOrNull(DiarybookId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Reached from the special-reference overload for InboxDiarybook; null here means no
            // local record was returned.
            return repository.GetDiarybookDataOrNull(serverId, nullIfDeleted)?.DiarybookId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientExternalCalendarId? ResolveServerExternalCalendarIdOrNull(ExternalCalendarId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Used by the calendar-set item overload for ExternalCalendar.
            return repository.GetExternalCalendarDataOrNull(serverId, nullIfDeleted)?.ExternalCalendarId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientNotebookId? ResolveServerNotebookIdOrNull(NotebookId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Used by the special-reference overload for InboxNotebook.
            return repository.GetNotebookDataOrNull(serverId, nullIfDeleted)?.NotebookId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientNoteFolderId? ResolveServerNoteFolderIdOrNull(NoteFolderId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Used by the special-reference overload for InboxNoteFolder; a notebook id passed
            // here would be looked up as a note folder.
            return repository.GetNoteFolderDataOrNull(serverId, nullIfDeleted)?.NoteFolderId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientProjectId? ResolveServerProjectIdOrNull(ProjectId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Shared by three composite overloads (project folder, calendar set item, special
            // reference), each passing false for nullIfDeleted.
            return repository.GetProjectDataOrNull(serverId, nullIfDeleted)?.ProjectId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientProjectFolderId? ResolveServerProjectFolderIdOrNull(ProjectFolderId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Shared by the project-folder overload and the SystemProjectFolder special reference.
            return repository.GetProjectFolderDataOrNull(serverId, nullIfDeleted)?.ProjectFolderId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientProjectGlobalLabelDefinitionId? ResolveServerProjectGlobalLabelDefinitionIdOrNull(ProjectGlobalLabelDefinitionId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // No composite overload here routes to this lookup, so callers always supply
            // nullIfDeleted themselves.
            return repository.GetProjectGlobalLabelDefinitionDataOrNull(serverId, nullIfDeleted)?.ProjectGlobalLabelDefinitionId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientRoutineId? ResolveServerRoutineIdOrNull(RoutineId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Shared by the schedule, task and routine-family overloads, so every routine passing
            // through any of them is resolved by this one call.
            return repository.GetRoutineDataOrNull(serverId, nullIfDeleted)?.RoutineId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientScheduleId? ResolveServerScheduleIdOrNull(ScheduleId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Used only by the schedule-family overload for the Normal kind among the composite
            // overloads.
            return repository.GetScheduleDataOrNull(serverId, nullIfDeleted)?.ScheduleId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientScheduleTemplateId? ResolveServerScheduleTemplateIdOrNull(ScheduleTemplateId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Schedule templates have no composite overload here; this direct lookup is the only
            // path for them in this class.
            return repository.GetScheduleTemplateDataOrNull(serverId, nullIfDeleted)?.ScheduleTemplateId;
        }

        /// <summary>
        /// サーバー側のオブジェクトIDから、クライアント側のオブジェクトIDを解決します（存在しない場合は null を返します）。
        /// </summary>
        public static ClientTaskId? ResolveServerTaskIdOrNull(TaskId serverId, IOutboundSyncRepositoryImpl repository, bool nullIfDeleted)
        {
            // Used by the task-family overload for the Normal kind; the result is null whenever
            // the repository returns no record.
            return repository.GetTaskDataOrNull(serverId, nullIfDeleted)?.TaskId;
        }

        #endregion
    }
}
