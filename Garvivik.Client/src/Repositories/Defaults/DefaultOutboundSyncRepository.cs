/*
 * Connects the outbound sync interfaces to the record helpers inherited from
 * DefaultDbRepositoryBase. Every member is an explicit interface implementation, so it can be
 * called only through an interface reference, never through a variable of this class type. The
 * members that take an id unwrap the typed id with UnsafeGetValue and pass the raw value into a
 * predicate or a key lookup on the matching RealmObjectV1 type. Reads come back as the Data
 * records that the Enumerate helpers build, and writes go out through InsertData, UpdateData,
 * RemoveRealmObject or a direct property set on a row found by FindRealmObject. The class holds no
 * fields, so calls share only what the base class and the store behind it keep.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// Outbound sync access to the local Realm store. Lookups find a record by its server id, or by
    /// a natural key for the kinds that have one. Inserts and updates write whole records. Physical
    /// deletes remove rows outright. The Update...ServerIdAndSynchronizationState methods attach
    /// the id the server assigned to a row that is keyed by its client id.
    /// </summary>
    class DefaultOutboundSyncRepository : DefaultDbRepositoryBase, IOutboundSyncRepository
    {
        /// <summary>
        /// Passes the construction arguments unchanged to DefaultDbRepositoryBase and adds nothing
        /// of its own. Every member below therefore depends only on the helpers and the store that
        /// the base class was set up with.
        /// </summary>
        public DefaultOutboundSyncRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Unlike the per-kind lookups further down, this one takes no ignoreDeleted argument. The
        /// flag it gives GetUserData is fixed at true, so every caller of IOutboundSyncRepository
        /// gets the same filtering for users and cannot change it.
        /// </summary>
        UserData? IOutboundSyncRepository.GetUserById(UserId userId)
        {
            return GetUserData(userId, true);
        }

        /// <summary>
        /// Writes the whole user record. The false argument matches every other UpdateData call in
        /// this class, so user rows go through the same update path as the synced kinds below.
        /// </summary>
        void IOutboundSyncRepository.Update(UserData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The three purchase-status methods are all named Insert. The compiler chooses among them,
        /// and among the InsertData overloads they call, by the static type of data, so each record
        /// goes to its own status table without any runtime type check here.
        /// </summary>
        void IPurchaseStatusesUpdateRepository.Insert(UserPlanStatusData data)
        {
            InsertData(data);
        }

        /// <summary>
        /// Stamp set statuses are the one purchase-status kind with two removal methods below, one
        /// with a filter and one without. The insert itself is the same plain InsertData call the
        /// plan and theme statuses use.
        /// </summary>
        void IPurchaseStatusesUpdateRepository.Insert(UserStampSetStatusData data)
        {
            InsertData(data);
        }

        /// <summary>
        /// The theme status insert goes through the same route as the other two. Only
        /// RemoveAllUserThemeStatuses removes theme statuses, and it has no filter.
        /// </summary>
        void IPurchaseStatusesUpdateRepository.Insert(UserThemeStatusData data)
        {
            InsertData(data);
        }

        void IPurchaseStatusesUpdateRepository.RemoveAllUserPlanStatuses()
        {
            // Clears every plan status row, with no filter by user.
            RemoveAllRealmObjects<UserPlanStatusRealmObjectV1>();
        }

        void IPurchaseStatusesUpdateRepository.RemoveNonBuiltinUserStampSetStatuses()
        {
            // This keeps every stamp set status whose Reason is 3 and removes all the others. The
            // value 3 is compared as a raw integer, so it has to stay in step with whatever the
            // stored Reason column means.
            RemoveRealmObject<UserStampSetStatusRealmObjectV1>(x => x.Reason != 3);
        }

        /// <summary>
        /// Removes every stamp set status, including the rows with Reason 3 that
        /// RemoveNonBuiltinUserStampSetStatuses leaves in place. The two removal methods differ
        /// only in that filter.
        /// </summary>
        void IPurchaseStatusesUpdateRepository.RemoveAllUserStampSetStatuses()
        {
            RemoveAllRealmObjects<UserStampSetStatusRealmObjectV1>();
        }

        /// <summary>
        /// Like the plan status removal, this takes no filter and no user, so every theme status
        /// row in the local store goes. No partial removal exists for themes in this class.
        /// </summary>
        void IPurchaseStatusesUpdateRepository.RemoveAllUserThemeStatuses()
        {
            RemoveAllRealmObjects<UserThemeStatusRealmObjectV1>();
        }

        /// <summary>
        /// Finds a diary by its natural key of date and diarybook, not by a server id. A diary
        /// written locally can therefore be matched before the server has given it an id. The
        /// diarybook is passed as ClientDiarybookId for the same reason.
        /// </summary>
        DiaryData? IOutboundSyncRepositoryImpl.GetDiaryDataByDateAndDiarybookId(UserDate date, ClientDiarybookId diarybookId)
        {
            // The date is converted to the DateTimeOffset form that the stored Date column holds.
            // Comparing a UserDate directly would not match the column.
            var dto = RealmConvert.UserDateToDateTimeOffset(date);
            // The id is unwrapped before the predicate is built, so the predicate only captures a
            // plain value and compares it with the DiarybookId column. It calls no method on the
            // typed id. The server-id lookups below do the same with their rawServerId locals.
            var rawDiarybookId = ClientDiarybookId.UnsafeGetValue(diarybookId);
            // This is the only lookup here that uses FirstOrDefault, so it tolerates several
            // diaries on the same date and diarybook and returns the first. The server-id lookups
            // use SingleOrDefault, which throws InvalidOperationException when more than one row
            // matches. Deleted rows are always skipped here, whatever the caller wants.
            return EnumerateDiaryData(x => x.Date == dto && x.DiarybookId == rawDiarybookId, (Expression<Func<DiaryRealmObjectV1, object>>)null, OrderMode.Ascending, true).FirstOrDefault();
        }

        /// <summary>
        /// This is the common shape for the server-id lookups that follow. The predicate tests only
        /// the Server...Id column, the ordering expression is null, and ignoreDeleted is passed
        /// through, so the caller decides whether rows counted as deleted may be returned. Because
        /// SingleOrDefault allows at most one match, the ascending order mode cannot change the
        /// result.
        /// </summary>
        AnomalyRoutineData? IOutboundSyncRepositoryImpl.GetAnomalyRoutineDataOrNull(AnomalyRoutineId id, bool ignoreDeleted)
        {
            // The server id is unwrapped outside the lambda, so the lambda captures a raw value
            // and compares it with ServerAnomalyRoutineId.
            var rawServerId = AnomalyRoutineId.UnsafeGetValue(id);
            // SingleOrDefault returns null when no row has this server id and throws when two rows
            // share it. The lookup therefore relies on server ids being unique per table.
            return EnumerateAnomalyRoutineData(x => x.ServerAnomalyRoutineId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// The unqualified call inside is bound to the inherited helper of the same name, not to
        /// this method. An explicit interface implementation cannot be called by its simple name,
        /// so this is a pass-through, not recursion. The same holds for every other natural-key
        /// method in this class that calls a helper with its own name.
        /// </summary>
        AnomalyRoutineData? IOutboundSyncRepositoryImpl.GetAnomalyRoutineDataByRoutineIdAndRepeatOrderOrNull(ClientRoutineId routineId, RepeatOrder repeatOrder, bool ignoreDeleted)
        {
            // Looks up by natural key, so an occurrence that has no server id yet can still be
            // found.
            return GetAnomalyRoutineDataByRoutineIdAndRepeatOrderOrNull(routineId, repeatOrder, ignoreDeleted);
        }

        /// <summary>
        /// Insert and Update both take the whole record. The [NotNull] attribute comes from
        /// JetBrains.Annotations and only guides static analysis. It does not check the argument at
        /// run time, so a null reaches InsertData unchanged.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] AnomalyRoutineData data)
        {
            InsertData(data);
        }

        /// <summary>
        /// The update writes the full anomaly routine record through UpdateData, with the same
        /// false flag used everywhere in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Update([NotNull] AnomalyRoutineData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Anomaly routines have two delete overloads. The compiler picks this one for a server
        /// AnomalyRoutineId and the next one for a ClientAnomalyRoutineId. Which column is matched
        /// therefore follows from the static type of the id the caller passes, with no runtime
        /// branch.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteAnomalyRoutine(AnomalyRoutineId id)
        {
            var rawServerId = AnomalyRoutineId.UnsafeGetValue(id);
            // Deletes every row whose server id matches, not just the first. Rows that have no
            // server id yet cannot be reached through this overload.
            RemoveRealmObject<AnomalyRoutineRealmObjectV1>(x => x.ServerAnomalyRoutineId == rawServerId);
        }

        void IOutboundSyncRepositoryImpl.PhysicalDeleteAnomalyRoutine(ClientAnomalyRoutineId id)
        {
            var rawClientId = ClientAnomalyRoutineId.UnsafeGetValue(id);
            // This overload deletes by client id, so it also reaches rows that were never given a
            // server id.
            RemoveRealmObject<AnomalyRoutineRealmObjectV1>(x => x.AnomalyRoutineId == rawClientId);
        }

        /// <summary>
        /// Nothing here checks serverId or the row's current state. Whatever the caller passes is
        /// written over the existing values. The typed parameters keep the two id spaces apart:
        /// passing a ClientAnomalyRoutineId where the AnomalyRoutineId goes does not compile.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateAnomalyRoutineServerIdAndSynchronizationState(ClientAnomalyRoutineId clientId, AnomalyRoutineId serverId, SynchronizationState state)
        {
            // The row is found by its client id, because a newly created record has no server id
            // yet. Properties of a managed Realm object can only be set inside a write
            // transaction, so the caller must already hold one.
            var robj = FindRealmObject<AnomalyRoutineRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(clientId));
            // The server id and the sync state are written together. If a caller stores only one
            // of them, the row shows a server id with a stale state, or the reverse.
            robj.ServerAnomalyRoutineId = AnomalyRoutineId.UnsafeGetValue(serverId);
            // The state is stored as its integer value. Renumbering SynchronizationState would
            // change the meaning of rows that are already stored.
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Anomaly routine reminders are found by their own server id. The stamp, schedule and task
        /// rows further down are found instead through the anomaly routine's client id.
        /// </summary>
        AnomalyRoutineReminderData? IOutboundSyncRepositoryImpl.GetAnomalyRoutineReminderDataOrNull(AnomalyRoutineReminderId id, bool ignoreDeleted)
        {
            var rawServerId = AnomalyRoutineReminderId.UnsafeGetValue(id);
            // ignoreDeleted is passed through unchanged, as in every server-id lookup here. The
            // diary date lookup above is the one read that fixes its deleted filter.
            return EnumerateAnomalyRoutineReminderData(x => x.ServerAnomalyRoutineReminderId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// The reminder record is inserted whole. Its server id is attached later through
        /// UpdateAnomalyRoutineReminderServerIdAndSynchronizationState, which finds the row by its
        /// client id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] AnomalyRoutineReminderData data)
        {
            InsertData(data);
        }

        /// <summary>
        /// The whole reminder record is written through UpdateData with the shared false flag.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Update([NotNull] AnomalyRoutineReminderData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Anomaly routine reminders have only this server-id delete in this class. A reminder row
        /// that still has no server id is not matched by it.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteAnomalyRoutineReminder(AnomalyRoutineReminderId id)
        {
            var rawServerId = AnomalyRoutineReminderId.UnsafeGetValue(id);
            RemoveRealmObject<AnomalyRoutineReminderRealmObjectV1>(x =>
                x.ServerAnomalyRoutineReminderId == rawServerId);
        }

        /// <summary>
        /// Same steps as the anomaly routine update. The reminder row is found by its own
        /// ClientAnomalyRoutineReminderId, not by its parent's id, and then gets its server id and
        /// its state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateAnomalyRoutineReminderServerIdAndSynchronizationState(ClientAnomalyRoutineReminderId clientId, AnomalyRoutineReminderId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<AnomalyRoutineReminderRealmObjectV1>(ClientAnomalyRoutineReminderId.UnsafeGetValue(clientId));
            robj.ServerAnomalyRoutineReminderId = AnomalyRoutineReminderId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        AnomalyRoutineStampData? IOutboundSyncRepositoryImpl.GetAnomalyRoutineStampDataOrNull(ClientAnomalyRoutineId id, bool ignoreDeleted)
        {
            // Looked up by the anomaly routine's client id rather than a server id of its own.
            return GetAnomalyRoutineStampDataOrNull(id, ignoreDeleted);
        }

        /// <summary>
        /// The stamp record is inserted whole. Its row is later found through the anomaly routine's
        /// client id, as the update below shows.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] AnomalyRoutineStampData data)
        {
            InsertData(data);
        }

        /// <summary>
        /// The whole stamp record is written through UpdateData with the shared false flag.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Update([NotNull] AnomalyRoutineStampData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The stamp table keeps the anomaly routine's server id in ServerAnomalyRoutineId and has
        /// no server id of its own. Deleting by an AnomalyRoutineId therefore removes the stamp of
        /// that routine. The anomaly schedule and task deletes below match the same column in their
        /// own tables.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteAnomalyRoutineStamp(AnomalyRoutineId id)
        {
            var rawServerId = AnomalyRoutineId.UnsafeGetValue(id);
            RemoveRealmObject<AnomalyRoutineStampRealmObjectV1>(x =>
                x.ServerAnomalyRoutineId == rawServerId);
        }

        void IOutboundSyncRepositoryImpl.UpdateAnomalyRoutineStampServerIdAndSynchronizationState(ClientAnomalyRoutineId clientId, AnomalyRoutineId serverId, SynchronizationState state)
        {
            // The stamp row is keyed by the anomaly routine's client id, so there is at most one
            // stamp row for each anomaly routine.
            var robj = FindRealmObject<AnomalyRoutineStampRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(clientId));
            robj.ServerAnomalyRoutineId = AnomalyRoutineId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        AnomalyScheduleData? IOutboundSyncRepositoryImpl.GetAnomalyScheduleDataOrNull(ClientAnomalyRoutineId id, bool ignoreDeleted)
        {
            // Looked up by the anomaly routine's client id rather than a server id of its own.
            return GetAnomalyScheduleDataOrNull(id, ignoreDeleted);
        }

        /// <summary>
        /// The anomaly schedule record is inserted whole. Like the stamp, its row is addressed
        /// later by the anomaly routine's client id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] AnomalyScheduleData data)
        {
            InsertData(data);
        }

        /// <summary>
        /// The whole anomaly schedule record is written through UpdateData with the shared false
        /// flag.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Update([NotNull] AnomalyScheduleData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Removes the schedule row that belongs to the anomaly routine with this server id. The
        /// parent's id is stored on the schedule row, so the anomaly routine itself is untouched.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteAnomalySchedule(AnomalyRoutineId id)
        {
            var rawServerId = AnomalyRoutineId.UnsafeGetValue(id);
            RemoveRealmObject<AnomalyScheduleRealmObjectV1>(x => x.ServerAnomalyRoutineId == rawServerId);
        }

        void IOutboundSyncRepositoryImpl.UpdateAnomalyScheduleServerIdAndSynchronizationState(ClientAnomalyRoutineId clientId, AnomalyRoutineId serverId, SynchronizationState state)
        {
            // The schedule row is keyed by the anomaly routine's client id, like the stamp and
            // task rows.
            var robj = FindRealmObject<AnomalyScheduleRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(clientId));
            robj.ServerAnomalyRoutineId = AnomalyRoutineId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        AnomalyTaskData? IOutboundSyncRepositoryImpl.GetAnomalyTaskDataOrNull(ClientAnomalyRoutineId id, bool ignoreDeleted)
        {
            // Looked up by the anomaly routine's client id rather than a server id of its own.
            return GetAnomalyTaskDataOrNull(id, ignoreDeleted);
        }

        /// <summary>
        /// The anomaly task record is inserted whole. It is the third row addressed by the anomaly
        /// routine's client id, after the stamp and the schedule.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] AnomalyTaskData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] AnomalyTaskData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Removes the task row that holds this anomaly routine server id. This delete leaves the
        /// routine, the stamp and the schedule in place. Each has its own delete method.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteAnomalyTask(AnomalyRoutineId id)
        {
            var rawServerId = AnomalyRoutineId.UnsafeGetValue(id);
            RemoveRealmObject<AnomalyTaskRealmObjectV1>(x => x.ServerAnomalyRoutineId == rawServerId);
        }

        void IOutboundSyncRepositoryImpl.UpdateAnomalyTaskServerIdAndSynchronizationState(ClientAnomalyRoutineId clientId, AnomalyRoutineId serverId, SynchronizationState state)
        {
            // The task row is keyed by the anomaly routine's client id, like the stamp and
            // schedule rows.
            var robj = FindRealmObject<AnomalyTaskRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(clientId));
            robj.ServerAnomalyRoutineId = AnomalyRoutineId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Attachment files and attachment file sets are found by their own server ids. The diary,
        /// note, schedule, routine schedule, routine task and task kinds can also be found from a
        /// ClientAttachmentFileSetId through their ByAttachmentFileSetId lookups.
        /// </summary>
        AttachmentFileData? IOutboundSyncRepositoryImpl.GetAttachmentFileDataOrNull(AttachmentFileId id, bool ignoreDeleted)
        {
            var rawServerId = AttachmentFileId.UnsafeGetValue(id);
            return EnumerateAttachmentFileData(x => x.ServerAttachmentFileId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// The attachment file record is inserted whole. Its server id is attached later through
        /// UpdateAttachmentFileServerIdAndSynchronizationState.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] AttachmentFileData data)
        {
            InsertData(data);
        }

        /// <summary>
        /// The whole attachment file record is written through UpdateData with the shared false
        /// flag.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Update([NotNull] AttachmentFileData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Attachment files have only this server-id delete in this class. A file row that has not
        /// yet received a server id is not matched.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteAttachmentFile(AttachmentFileId id)
        {
            var rawServerId = AttachmentFileId.UnsafeGetValue(id);
            RemoveRealmObject<AttachmentFileRealmObjectV1>(x => x.ServerAttachmentFileId == rawServerId);
        }

        /// <summary>
        /// The file row is found by ClientAttachmentFileId. It gets the server AttachmentFileId and
        /// the state in the same call, so the two stay in step for that row.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateAttachmentFileServerIdAndSynchronizationState(ClientAttachmentFileId clientId, AttachmentFileId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<AttachmentFileRealmObjectV1>(ClientAttachmentFileId.UnsafeGetValue(clientId));
            robj.ServerAttachmentFileId = AttachmentFileId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// The file set lookup is also by server id only. Records that refer to a set use its
        /// client id instead, as the ByAttachmentFileSetId lookups further down show.
        /// </summary>
        AttachmentFileSetData? IOutboundSyncRepositoryImpl.GetAttachmentFileSetDataOrNull(AttachmentFileSetId id, bool ignoreDeleted)
        {
            var rawServerId = AttachmentFileSetId.UnsafeGetValue(id);
            return EnumerateAttachmentFileSetData(x => x.ServerAttachmentFileSetId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] AttachmentFileSetData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] AttachmentFileSetData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Removes the attachment file set row with this server id. Nothing here touches the
        /// attachment file rows or the records that refer to the set.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteAttachmentFileSet(AttachmentFileSetId id)
        {
            var rawServerId = AttachmentFileSetId.UnsafeGetValue(id);
            RemoveRealmObject<AttachmentFileSetRealmObjectV1>(x => x.ServerAttachmentFileSetId == rawServerId);
        }

        /// <summary>
        /// The set row is found by its client id, because a set made locally has no server id until
        /// this call writes one.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateAttachmentFileSetServerIdAndSynchronizationState(ClientAttachmentFileSetId clientId, AttachmentFileSetId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<AttachmentFileSetRealmObjectV1>(ClientAttachmentFileSetId.UnsafeGetValue(clientId));
            robj.ServerAttachmentFileSetId = AttachmentFileSetId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Calendars are found only by their own server id. They have just a server-id delete,
        /// unlike calendar set items and positions, which also have a client-id delete.
        /// </summary>
        CalendarData? IOutboundSyncRepositoryImpl.GetCalendarDataOrNull(CalendarId id, bool ignoreDeleted)
        {
            var rawServerId = CalendarId.UnsafeGetValue(id);
            return EnumerateCalendarData(x => x.ServerCalendarId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] CalendarData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] CalendarData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Removes calendar rows whose ServerCalendarId matches. Rows still waiting for a server id
        /// are out of its reach.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteCalendar(CalendarId id)
        {
            var rawServerId = CalendarId.UnsafeGetValue(id);
            RemoveRealmObject<CalendarRealmObjectV1>(x => x.ServerCalendarId == rawServerId);
        }

        /// <summary>
        /// The calendar row is found by ClientCalendarId and gets the server CalendarId and the new
        /// state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateCalendarServerIdAndSynchronizationState(ClientCalendarId clientId, CalendarId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<CalendarRealmObjectV1>(ClientCalendarId.UnsafeGetValue(clientId));
            robj.ServerCalendarId = CalendarId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Label definitions are found here by server id. Elsewhere they are referred to by
        /// ClientCalendarLabelDefinitionId: in the calendar set item, schedule family label,
        /// schedule template label and default label preference lookups further down.
        /// </summary>
        CalendarLabelDefinitionData? IOutboundSyncRepositoryImpl.GetCalendarLabelDefinitionDataOrNull(CalendarLabelDefinitionId id, bool ignoreDeleted)
        {
            var rawServerId = CalendarLabelDefinitionId.UnsafeGetValue(id);
            return EnumerateCalendarLabelDefinitionData(x => x.ServerCalendarLabelDefinitionId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] CalendarLabelDefinitionData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] CalendarLabelDefinitionData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Calendar label definitions have only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteCalendarLabelDefinition(CalendarLabelDefinitionId id)
        {
            var rawServerId = CalendarLabelDefinitionId.UnsafeGetValue(id);
            RemoveRealmObject<CalendarLabelDefinitionRealmObjectV1>(x => x.ServerCalendarLabelDefinitionId == rawServerId);
        }

        /// <summary>
        /// The label definition row is found by its client id. That keeps working for references by
        /// ClientCalendarLabelDefinitionId after the server id is attached.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateCalendarLabelDefinitionServerIdAndSynchronizationState(ClientCalendarLabelDefinitionId clientId, CalendarLabelDefinitionId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<CalendarLabelDefinitionRealmObjectV1>(ClientCalendarLabelDefinitionId.UnsafeGetValue(clientId));
            robj.ServerCalendarLabelDefinitionId = CalendarLabelDefinitionId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Calendar sets are found by server id here. Their items and positions are found by a
        /// ClientCalendarSetId in the natural-key lookups below.
        /// </summary>
        CalendarSetData? IOutboundSyncRepositoryImpl.GetCalendarSetDataOrNull(CalendarSetId id, bool ignoreDeleted)
        {
            var rawServerId = CalendarSetId.UnsafeGetValue(id);
            return EnumerateCalendarSetData(x => x.ServerCalendarSetId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] CalendarSetData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] CalendarSetData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Only a server-id delete exists for calendar sets. It removes the set row alone.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteCalendarSet(CalendarSetId id)
        {
            var rawServerId = CalendarSetId.UnsafeGetValue(id);
            RemoveRealmObject<CalendarSetRealmObjectV1>(x => x.ServerCalendarSetId == rawServerId);
        }

        /// <summary>
        /// The set row is found by ClientCalendarSetId and gets the server CalendarSetId and the
        /// state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateCalendarSetServerIdAndSynchronizationState(ClientCalendarSetId clientId, CalendarSetId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<CalendarSetRealmObjectV1>(ClientCalendarSetId.UnsafeGetValue(clientId));
            robj.ServerCalendarSetId = CalendarSetId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// This lookup by server id complements the natural-key lookup below. That one finds an
        /// item before the server has assigned it an id.
        /// </summary>
        CalendarSetItemData? IOutboundSyncRepositoryImpl.GetCalendarSetItemDataOrNull(CalendarSetItemId id, bool ignoreDeleted)
        {
            var rawServerId = CalendarSetItemId.UnsafeGetValue(id);
            return EnumerateCalendarSetItemData(x => x.ServerCalendarSetItemId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// The item id can be one of several id kinds, and itemType says which kind it is. The two
        /// must agree for the lookup to match.
        /// </summary>
        CalendarSetItemData? IOutboundSyncRepositoryImpl.GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType, AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> itemId, bool ignoreDeleted)
        {
            // This is a pass-through to the inherited helper of the same name. The calendar set is
            // given by its client id, so a set that has no server id yet can still be searched.
            return GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(calendarSetId, itemType, itemId, ignoreDeleted);
        }

        /// <summary>
        /// The calendar set item record is inserted whole. It can later be found either by server
        /// id or by set, item type and item id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] CalendarSetItemData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] CalendarSetItemData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id overload of the calendar set item delete. The compiler picks it for a
        /// CalendarSetItemId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteCalendarSetItem(CalendarSetItemId id)
        {
            var rawServerId = CalendarSetItemId.UnsafeGetValue(id);
            RemoveRealmObject<CalendarSetItemRealmObjectV1>(x => x.ServerCalendarSetItemId == rawServerId);
        }

        /// <summary>
        /// The client-id overload matches the CalendarSetItemId column, so it also removes an item
        /// that was never given a server id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteCalendarSetItem(ClientCalendarSetItemId id)
        {
            var rawClientId = ClientCalendarSetItemId.UnsafeGetValue(id);
            RemoveRealmObject<CalendarSetItemRealmObjectV1>(x => x.CalendarSetItemId == rawClientId);
        }

        /// <summary>
        /// The item row is found by ClientCalendarSetItemId and gets its server id and state
        /// together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateCalendarSetItemServerIdAndSynchronizationState(ClientCalendarSetItemId clientId, CalendarSetItemId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<CalendarSetItemRealmObjectV1>(ClientCalendarSetItemId.UnsafeGetValue(clientId));
            robj.ServerCalendarSetItemId = CalendarSetItemId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Positions are found by server id here, or by the same natural key as set items through
        /// the method below.
        /// </summary>
        CalendarSetItemPositionData? IOutboundSyncRepositoryImpl.GetCalendarSetItemPositionDataOrNull(CalendarSetItemPositionId id, bool ignoreDeleted)
        {
            var rawServerId = CalendarSetItemPositionId.UnsafeGetValue(id);
            return EnumerateCalendarSetItemPositionData(x => x.ServerCalendarSetItemPositionId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// Same natural key as the set item lookup: calendar set, item type and item id.
        /// </summary>
        CalendarSetItemPositionData? IOutboundSyncRepositoryImpl.GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemIdOrNull(ClientCalendarSetId calendarSetId, CalendarSetItemType itemType, AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> itemId, bool ignoreDeleted)
        {
            return GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemIdOrNull(calendarSetId, itemType, itemId, ignoreDeleted);
        }

        /// <summary>
        /// The position record is inserted whole. Its server id is attached by
        /// UpdateCalendarSetItemPositionServerIdAndSynchronizationState.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] CalendarSetItemPositionData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] CalendarSetItemPositionData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for positions matches ServerCalendarSetItemPositionId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteCalendarSetItemPosition(CalendarSetItemPositionId id)
        {
            var rawServerId = CalendarSetItemPositionId.UnsafeGetValue(id);
            RemoveRealmObject<CalendarSetItemPositionRealmObjectV1>(x =>
                x.ServerCalendarSetItemPositionId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for positions matches CalendarSetItemPositionId, so it reaches rows
        /// that have no server id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteCalendarSetItemPosition(ClientCalendarSetItemPositionId id)
        {
            var rawClientId = ClientCalendarSetItemPositionId.UnsafeGetValue(id);
            RemoveRealmObject<CalendarSetItemPositionRealmObjectV1>(x =>
                x.CalendarSetItemPositionId == rawClientId);
        }

        /// <summary>
        /// The position row is found by its client id. The server id and state are written one
        /// after the other on that row.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateCalendarSetItemPositionServerIdAndSynchronizationState(ClientCalendarSetItemPositionId clientId, CalendarSetItemPositionId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<CalendarSetItemPositionRealmObjectV1>(ClientCalendarSetItemPositionId.UnsafeGetValue(clientId));
            robj.ServerCalendarSetItemPositionId = CalendarSetItemPositionId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Daily reminder preferences are found here by server id. The natural-key method below
        /// finds them by user and user client.
        /// </summary>
        DailyReminderPreferenceData? IOutboundSyncRepositoryImpl.GetDailyReminderPreferenceDataOrNull(DailyReminderPreferenceId id, bool ignoreDeleted)
        {
            var rawServerId = DailyReminderPreferenceId.UnsafeGetValue(id);
            return EnumerateDailyReminderPreferenceData(x => x.ServerDailyReminderPreferenceId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// The natural key is the user together with the user's client, so each client keeps its
        /// own preference row.
        /// </summary>
        DailyReminderPreferenceData? IOutboundSyncRepositoryImpl.GetDailyReminderPreferenceDataByUserIdAndUserClientIdOrNull(UserId userId, UserClientId userClientId, bool ignoreDeleted)
        {
            return GetDailyReminderPreferenceDataByUserIdAndUserClientIdOrNull(userId, userClientId, ignoreDeleted);
        }

        /// <summary>
        /// The preference record is inserted whole. It is one row for each pair of user and user
        /// client.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] DailyReminderPreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] DailyReminderPreferenceData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete matches ServerDailyReminderPreferenceId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteDailyReminderPreference(DailyReminderPreferenceId id)
        {
            var rawServerId = DailyReminderPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<DailyReminderPreferenceRealmObjectV1>(x =>
                x.ServerDailyReminderPreferenceId == rawServerId);
        }

        /// <summary>
        /// The client-id delete matches DailyReminderPreferenceId and reaches rows that never got a
        /// server id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteDailyReminderPreference(ClientDailyReminderPreferenceId id)
        {
            var rawClientId = ClientDailyReminderPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<DailyReminderPreferenceRealmObjectV1>(x =>
                x.DailyReminderPreferenceId == rawClientId);
        }

        /// <summary>
        /// The preference row is found by ClientDailyReminderPreferenceId, then gets its server id
        /// and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateDailyReminderPreferenceServerIdAndSynchronizationState(ClientDailyReminderPreferenceId clientId, DailyReminderPreferenceId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<DailyReminderPreferenceRealmObjectV1>(ClientDailyReminderPreferenceId.UnsafeGetValue(clientId));
            robj.ServerDailyReminderPreferenceId = DailyReminderPreferenceId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Diaries can be found three ways in this class: by server id here, by date and diarybook,
        /// and by attachment file set. Only the date lookup fixes the deleted filter. The other two
        /// take ignoreDeleted from the caller.
        /// </summary>
        DiaryData? IOutboundSyncRepositoryImpl.GetDiaryDataOrNull(DiaryId id, bool ignoreDeleted)
        {
            var rawServerId = DiaryId.UnsafeGetValue(id);
            // The null ordering is cast so the compiler picks the EnumerateDiaryData overload that
            // takes a Diary ordering expression.
            return EnumerateDiaryData(x => x.ServerDiaryId == rawServerId, (Expression<Func<DiaryRealmObjectV1, object>>)null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// This is a pass-through to the inherited lookup by ClientAttachmentFileSetId. What
        /// happens when several diaries share one set depends on that helper, not on this method.
        /// </summary>
        DiaryData? IOutboundSyncRepositoryImpl.GetDiaryDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted)
        {
            return GetDiaryDataByAttachmentFileSetIdOrNull(attachmentFileSetId, ignoreDeleted);
        }

        /// <summary>
        /// The diary record is inserted whole. The date lookup above can find it at once, before it
        /// has a server id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] DiaryData data)
        {
            InsertData(data);
        }

        /// <summary>
        /// The whole diary record is written through UpdateData with the shared false flag.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Update([NotNull] DiaryData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for diaries matches ServerDiaryId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteDiary(DiaryId id)
        {
            var rawServerId = DiaryId.UnsafeGetValue(id);
            RemoveRealmObject<DiaryRealmObjectV1>(x => x.ServerDiaryId == rawServerId);
        }

        /// <summary>
        /// The client-id delete matches DiaryId, so it removes a diary that exists only locally.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteDiary(ClientDiaryId id)
        {
            var rawClientId = ClientDiaryId.UnsafeGetValue(id);
            RemoveRealmObject<DiaryRealmObjectV1>(x => x.DiaryId == rawClientId);
        }

        /// <summary>
        /// The diary row is found by its client id. It gets the server DiaryId and the state in one
        /// call.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateDiaryServerIdAndSynchronizationState(ClientDiaryId clientId, DiaryId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<DiaryRealmObjectV1>(ClientDiaryId.UnsafeGetValue(clientId));
            robj.ServerDiaryId = DiaryId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Diarybooks are found here only by their own server id. Diaries refer to them by
        /// ClientDiarybookId, as in the date lookup above.
        /// </summary>
        DiarybookData? IOutboundSyncRepositoryImpl.GetDiarybookDataOrNull(DiarybookId id, bool ignoreDeleted)
        {
            var rawServerId = DiarybookId.UnsafeGetValue(id);
            return EnumerateDiarybookData(x => x.ServerDiarybookId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] DiarybookData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] DiarybookData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Diarybooks have only a server-id delete. It removes the diarybook row alone, not the
        /// diaries in it.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteDiarybook(DiarybookId id)
        {
            var rawServerId = DiarybookId.UnsafeGetValue(id);
            RemoveRealmObject<DiarybookRealmObjectV1>(x => x.ServerDiarybookId == rawServerId);
        }

        /// <summary>
        /// The diarybook row is found by ClientDiarybookId and gets its server id and state
        /// together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateDiarybookServerIdAndSynchronizationState(ClientDiarybookId clientId, DiarybookId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<DiarybookRealmObjectV1>(ClientDiarybookId.UnsafeGetValue(clientId));
            robj.ServerDiarybookId = DiarybookId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// External calendars are found only by server id. Calendar set items refer to them by
        /// ClientExternalCalendarId through the AnyOfObjectId item id.
        /// </summary>
        ExternalCalendarData? IOutboundSyncRepositoryImpl.GetExternalCalendarDataOrNull(ExternalCalendarId id, bool ignoreDeleted)
        {
            var rawServerId = ExternalCalendarId.UnsafeGetValue(id);
            return EnumerateExternalCalendarData(x => x.ServerExternalCalendarId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ExternalCalendarData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ExternalCalendarData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// External calendars have only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteExternalCalendar(ExternalCalendarId id)
        {
            var rawServerId = ExternalCalendarId.UnsafeGetValue(id);
            RemoveRealmObject<ExternalCalendarRealmObjectV1>(x => x.ServerExternalCalendarId == rawServerId);
        }

        /// <summary>
        /// The external calendar row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateExternalCalendarServerIdAndSynchronizationState(ClientExternalCalendarId clientId, ExternalCalendarId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ExternalCalendarRealmObjectV1>(ClientExternalCalendarId.UnsafeGetValue(clientId));
            robj.ServerExternalCalendarId = ExternalCalendarId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Notes have a server-id lookup and an attachment-file-set lookup, like diaries, but no
        /// date-based lookup.
        /// </summary>
        NoteData? IOutboundSyncRepositoryImpl.GetNoteDataOrNull(NoteId id, bool ignoreDeleted)
        {
            var rawServerId = NoteId.UnsafeGetValue(id);
            // The null ordering is cast so the compiler picks the EnumerateNoteData overload that
            // takes a Note ordering expression.
            return EnumerateNoteData(x => x.ServerNoteId == rawServerId, (Expression<Func<NoteRealmObjectV1, object>>)null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// This is a pass-through to the inherited helper that finds a note by the client id of its
        /// attachment file set.
        /// </summary>
        NoteData? IOutboundSyncRepositoryImpl.GetNoteDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted)
        {
            return GetNoteDataByAttachmentFileSetIdOrNull(attachmentFileSetId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] NoteData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] NoteData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for notes matches ServerNoteId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteNote(NoteId id)
        {
            var rawServerId = NoteId.UnsafeGetValue(id);
            RemoveRealmObject<NoteRealmObjectV1>(x => x.ServerNoteId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for notes matches NoteId and reaches notes that were never synced.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteNote(ClientNoteId id)
        {
            var rawClientId = ClientNoteId.UnsafeGetValue(id);
            RemoveRealmObject<NoteRealmObjectV1>(x => x.NoteId == rawClientId);
        }

        /// <summary>
        /// The note row is found by ClientNoteId. It gets its server id and state written together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateNoteServerIdAndSynchronizationState(ClientNoteId clientId, NoteId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<NoteRealmObjectV1>(ClientNoteId.UnsafeGetValue(clientId));
            robj.ServerNoteId = NoteId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Notebooks are found only by their own server id here.
        /// </summary>
        NotebookData? IOutboundSyncRepositoryImpl.GetNotebookDataOrNull(NotebookId id, bool ignoreDeleted)
        {
            var rawServerId = NotebookId.UnsafeGetValue(id);
            return EnumerateNotebookData(x => x.ServerNotebookId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] NotebookData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] NotebookData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Notebooks have only a server-id delete, and it removes only the notebook row.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteNotebook(NotebookId id)
        {
            var rawServerId = NotebookId.UnsafeGetValue(id);
            RemoveRealmObject<NotebookRealmObjectV1>(x => x.ServerNotebookId == rawServerId);
        }

        /// <summary>
        /// The notebook row is found by ClientNotebookId, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateNotebookServerIdAndSynchronizationState(ClientNotebookId clientId, NotebookId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<NotebookRealmObjectV1>(ClientNotebookId.UnsafeGetValue(clientId));
            robj.ServerNotebookId = NotebookId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Note folders are found only by server id here.
        /// </summary>
        NoteFolderData? IOutboundSyncRepositoryImpl.GetNoteFolderDataOrNull(NoteFolderId id, bool ignoreDeleted)
        {
            var rawServerId = NoteFolderId.UnsafeGetValue(id);
            return EnumerateNoteFolderData(x => x.ServerNoteFolderId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] NoteFolderData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] NoteFolderData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Note folders have only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteNoteFolder(NoteFolderId id)
        {
            var rawServerId = NoteFolderId.UnsafeGetValue(id);
            RemoveRealmObject<NoteFolderRealmObjectV1>(x => x.ServerNoteFolderId == rawServerId);
        }

        /// <summary>
        /// The folder row is found by its client id and gets its server id and state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateNoteFolderServerIdAndSynchronizationState(ClientNoteFolderId clientId, NoteFolderId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<NoteFolderRealmObjectV1>(ClientNoteFolderId.UnsafeGetValue(clientId));
            robj.ServerNoteFolderId = NoteFolderId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Projects are found by server id here. Calendar set items refer to them by
        /// ClientProjectId within the AnyOfObjectId item id.
        /// </summary>
        ProjectData? IOutboundSyncRepositoryImpl.GetProjectDataOrNull(ProjectId id, bool ignoreDeleted)
        {
            var rawServerId = ProjectId.UnsafeGetValue(id);
            return EnumerateProjectData(x => x.ServerProjectId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ProjectData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ProjectData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Projects have only a server-id delete, which matches ServerProjectId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteProject(ProjectId id)
        {
            var rawServerId = ProjectId.UnsafeGetValue(id);
            RemoveRealmObject<ProjectRealmObjectV1>(x => x.ServerProjectId == rawServerId);
        }

        /// <summary>
        /// The project row is found by ClientProjectId, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateProjectServerIdAndSynchronizationState(ClientProjectId clientId, ProjectId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ProjectRealmObjectV1>(ClientProjectId.UnsafeGetValue(clientId));
            robj.ServerProjectId = ProjectId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Project folders are found only by server id here.
        /// </summary>
        ProjectFolderData? IOutboundSyncRepositoryImpl.GetProjectFolderDataOrNull(ProjectFolderId id, bool ignoreDeleted)
        {
            var rawServerId = ProjectFolderId.UnsafeGetValue(id);
            return EnumerateProjectFolderData(x => x.ServerProjectFolderId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ProjectFolderData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ProjectFolderData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Project folders have only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteProjectFolder(ProjectFolderId id)
        {
            var rawServerId = ProjectFolderId.UnsafeGetValue(id);
            RemoveRealmObject<ProjectFolderRealmObjectV1>(x => x.ServerProjectFolderId == rawServerId);
        }

        /// <summary>
        /// The project folder row is found by its client id and gets its server id and state
        /// together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateProjectFolderServerIdAndSynchronizationState(ClientProjectFolderId clientId, ProjectFolderId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ProjectFolderRealmObjectV1>(ClientProjectFolderId.UnsafeGetValue(clientId));
            robj.ServerProjectFolderId = ProjectFolderId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Global label definitions are found here by server id. Task family labels refer to them
        /// by ClientProjectGlobalLabelDefinitionId in the natural-key lookup further down.
        /// </summary>
        ProjectGlobalLabelDefinitionData? IOutboundSyncRepositoryImpl.GetProjectGlobalLabelDefinitionDataOrNull(ProjectGlobalLabelDefinitionId id, bool ignoreDeleted)
        {
            var rawServerId = ProjectGlobalLabelDefinitionId.UnsafeGetValue(id);
            return EnumerateProjectGlobalLabelDefinitionData(x => x.ServerProjectGlobalLabelDefinitionId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ProjectGlobalLabelDefinitionData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ProjectGlobalLabelDefinitionData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Global label definitions have only a server-id delete.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteProjectGlobalLabelDefinition(ProjectGlobalLabelDefinitionId id)
        {
            var rawServerId = ProjectGlobalLabelDefinitionId.UnsafeGetValue(id);
            RemoveRealmObject<ProjectGlobalLabelDefinitionRealmObjectV1>(x =>
                x.ServerProjectGlobalLabelDefinitionId == rawServerId);
        }

        /// <summary>
        /// The definition row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateProjectGlobalLabelDefinitionServerIdAndSynchronizationState(ClientProjectGlobalLabelDefinitionId clientId, ProjectGlobalLabelDefinitionId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ProjectGlobalLabelDefinitionRealmObjectV1>(ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(clientId));
            robj.ServerProjectGlobalLabelDefinitionId = ProjectGlobalLabelDefinitionId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Routines are found by their own server id. Their schedule, stamp and task rows are found
        /// through the routine's client id instead.
        /// </summary>
        RoutineData? IOutboundSyncRepositoryImpl.GetRoutineDataOrNull(RoutineId id, bool ignoreDeleted)
        {
            var rawServerId = RoutineId.UnsafeGetValue(id);
            return EnumerateRoutineData(x => x.ServerRoutineId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] RoutineData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] RoutineData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Removes only the routine row. The schedule, stamp and task rows keyed by this routine
        /// have their own delete methods below.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteRoutine(RoutineId id)
        {
            var rawServerId = RoutineId.UnsafeGetValue(id);
            RemoveRealmObject<RoutineRealmObjectV1>(x => x.ServerRoutineId == rawServerId);
        }

        /// <summary>
        /// The routine row is found by ClientRoutineId and gets its server RoutineId and the state
        /// together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateRoutineServerIdAndSynchronizationState(ClientRoutineId clientId, RoutineId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<RoutineRealmObjectV1>(ClientRoutineId.UnsafeGetValue(clientId));
            robj.ServerRoutineId = RoutineId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Routine reminders are found by their own server id, like anomaly routine reminders.
        /// </summary>
        RoutineReminderData? IOutboundSyncRepositoryImpl.GetRoutineReminderDataOrNull(RoutineReminderId id, bool ignoreDeleted)
        {
            var rawServerId = RoutineReminderId.UnsafeGetValue(id);
            return EnumerateRoutineReminderData(x => x.ServerRoutineReminderId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] RoutineReminderData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] RoutineReminderData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Routine reminders have only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteRoutineReminder(RoutineReminderId id)
        {
            var rawServerId = RoutineReminderId.UnsafeGetValue(id);
            RemoveRealmObject<RoutineReminderRealmObjectV1>(x => x.ServerRoutineReminderId == rawServerId);
        }

        /// <summary>
        /// The reminder row is found by its own client id, not the routine's, then gets its server
        /// id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateRoutineReminderServerIdAndSynchronizationState(ClientRoutineReminderId clientId, RoutineReminderId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<RoutineReminderRealmObjectV1>(ClientRoutineReminderId.UnsafeGetValue(clientId));
            robj.ServerRoutineReminderId = RoutineReminderId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        RoutineScheduleData? IOutboundSyncRepositoryImpl.GetRoutineScheduleDataOrNull(ClientRoutineId id, bool ignoreDeleted)
        {
            // Routine schedule, stamp and task rows are keyed by the routine's client id, so there
            // is one of each per routine.
            return GetRoutineScheduleDataOrNull(id, ignoreDeleted);
        }

        /// <summary>
        /// This is a pass-through to the inherited helper that finds a routine schedule by the
        /// client id of its attachment file set.
        /// </summary>
        RoutineScheduleData? IOutboundSyncRepositoryImpl.GetRoutineScheduleDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted)
        {
            return GetRoutineScheduleDataByAttachmentFileSetIdOrNull(attachmentFileSetId, ignoreDeleted);
        }

        /// <summary>
        /// The routine schedule record is inserted whole. One row is expected for each routine,
        /// because the routine's client id is its key.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] RoutineScheduleData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] RoutineScheduleData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The schedule row keeps the routine's server id in ServerRoutineId, so deleting by a
        /// RoutineId removes the schedule of that routine. The routine stamp and task deletes below
        /// match the same column in their own tables.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteRoutineSchedule(RoutineId id)
        {
            var rawServerId = RoutineId.UnsafeGetValue(id);
            RemoveRealmObject<RoutineScheduleRealmObjectV1>(x => x.ServerRoutineId == rawServerId);
        }

        /// <summary>
        /// This overload matches the RoutineId column, which holds the routine's client id. It can
        /// therefore remove the schedule before any server id has been written to it.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteRoutineSchedule(ClientRoutineId id)
        {
            var rawClientId = ClientRoutineId.UnsafeGetValue(id);
            RemoveRealmObject<RoutineScheduleRealmObjectV1>(x => x.RoutineId == rawClientId);
        }

        void IOutboundSyncRepositoryImpl.UpdateRoutineScheduleServerIdAndSynchronizationState(ClientRoutineId clientId, RoutineId serverId, SynchronizationState state)
        {
            // Found by the routine's client id, because the routine schedule row has no separate
            // client id of its own.
            var robj = FindRealmObject<RoutineScheduleRealmObjectV1>(ClientRoutineId.UnsafeGetValue(clientId));
            robj.ServerRoutineId = RoutineId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// This is a pass-through to the inherited helper, with the routine's client id as the key.
        /// Routine stamps have no attachment-file-set lookup, unlike routine schedules and tasks.
        /// </summary>
        RoutineStampData? IOutboundSyncRepositoryImpl.GetRoutineStampDataOrNull(ClientRoutineId id, bool ignoreDeleted)
        {
            return GetRoutineStampDataOrNull(id, ignoreDeleted);
        }

        /// <summary>
        /// The routine stamp record is inserted whole, keyed by the routine's client id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] RoutineStampData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] RoutineStampData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Routine stamps have only this server-id delete in this class, unlike routine schedules
        /// and tasks, which also have one by client id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteRoutineStamp(RoutineId id)
        {
            var rawServerId = RoutineId.UnsafeGetValue(id);
            RemoveRealmObject<RoutineStampRealmObjectV1>(x => x.ServerRoutineId == rawServerId);
        }

        void IOutboundSyncRepositoryImpl.UpdateRoutineStampServerIdAndSynchronizationState(ClientRoutineId clientId, RoutineId serverId, SynchronizationState state)
        {
            // Found by the routine's client id, as for the routine schedule.
            var robj = FindRealmObject<RoutineStampRealmObjectV1>(ClientRoutineId.UnsafeGetValue(clientId));
            robj.ServerRoutineId = RoutineId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// This is a pass-through to the inherited helper, keyed by the routine's client id like
        /// the routine schedule and stamp.
        /// </summary>
        RoutineTaskData? IOutboundSyncRepositoryImpl.GetRoutineTaskDataOrNull(ClientRoutineId id, bool ignoreDeleted)
        {
            return GetRoutineTaskDataOrNull(id, ignoreDeleted);
        }

        /// <summary>
        /// This is a pass-through to the inherited helper that finds a routine task by the client
        /// id of its attachment file set.
        /// </summary>
        RoutineTaskData? IOutboundSyncRepositoryImpl.GetRoutineTaskDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted)
        {
            return GetRoutineTaskDataByAttachmentFileSetIdOrNull(attachmentFileSetId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] RoutineTaskData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] RoutineTaskData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Removes the task row that holds this routine's server id, leaving the routine and its
        /// other rows in place.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteRoutineTask(RoutineId id)
        {
            var rawServerId = RoutineId.UnsafeGetValue(id);
            RemoveRealmObject<RoutineTaskRealmObjectV1>(x => x.ServerRoutineId == rawServerId);
        }

        /// <summary>
        /// This overload matches the RoutineId column with the routine's client id, so it reaches a
        /// routine task that was never synced.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteRoutineTask(ClientRoutineId id)
        {
            var rawClientId = ClientRoutineId.UnsafeGetValue(id);
            RemoveRealmObject<RoutineTaskRealmObjectV1>(x => x.RoutineId == rawClientId);
        }

        void IOutboundSyncRepositoryImpl.UpdateRoutineTaskServerIdAndSynchronizationState(ClientRoutineId clientId, RoutineId serverId, SynchronizationState state)
        {
            // Found by the routine's client id, as for the routine schedule.
            var robj = FindRealmObject<RoutineTaskRealmObjectV1>(ClientRoutineId.UnsafeGetValue(clientId));
            robj.ServerRoutineId = RoutineId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Task statuses have their own server ids. They can also be found by routine and repeat
        /// order through the method below, the same key the anomaly routine lookup uses.
        /// </summary>
        RoutineTaskStatusData? IOutboundSyncRepositoryImpl.GetRoutineTaskStatusDataOrNull(RoutineTaskStatusId id, bool ignoreDeleted)
        {
            var rawServerId = RoutineTaskStatusId.UnsafeGetValue(id);
            return EnumerateRoutineTaskStatusData(x => x.ServerRoutineTaskStatusId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// This is a pass-through to the inherited helper. The routine is given by its client id,
        /// so the status for one repetition can be found before the routine or the status has a
        /// server id.
        /// </summary>
        RoutineTaskStatusData? IOutboundSyncRepositoryImpl.GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull(ClientRoutineId routineId, RepeatOrder repeatOrder, bool ignoreDeleted)
        {
            return GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull(routineId, repeatOrder, ignoreDeleted);
        }

        /// <summary>
        /// The status record is inserted whole. It is expected to be one row for each pair of
        /// routine and repeat order.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] RoutineTaskStatusData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] RoutineTaskStatusData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for task statuses matches ServerRoutineTaskStatusId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteRoutineTaskStatus(RoutineTaskStatusId id)
        {
            var rawServerId = RoutineTaskStatusId.UnsafeGetValue(id);
            RemoveRealmObject<RoutineTaskStatusRealmObjectV1>(x =>
                x.ServerRoutineTaskStatusId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for task statuses matches RoutineTaskStatusId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteRoutineTaskStatus(ClientRoutineTaskStatusId id)
        {
            var rawClientId = ClientRoutineTaskStatusId.UnsafeGetValue(id);
            RemoveRealmObject<RoutineTaskStatusRealmObjectV1>(x => x.RoutineTaskStatusId == rawClientId);
        }

        /// <summary>
        /// The status row is found by its own client id, not the routine's, then gets its server id
        /// and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateRoutineTaskStatusServerIdAndSynchronizationState(ClientRoutineTaskStatusId clientId, RoutineTaskStatusId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<RoutineTaskStatusRealmObjectV1>(ClientRoutineTaskStatusId.UnsafeGetValue(clientId));
            robj.ServerRoutineTaskStatusId = RoutineTaskStatusId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Schedules are found here by server id. The method below finds them by attachment file
        /// set.
        /// </summary>
        ScheduleData? IOutboundSyncRepositoryImpl.GetScheduleDataOrNull(ScheduleId id, bool ignoreDeleted)
        {
            var rawServerId = ScheduleId.UnsafeGetValue(id);
            return EnumerateScheduleData(x => x.ServerScheduleId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// This is a pass-through to the inherited helper that finds a schedule by the client id of
        /// its attachment file set.
        /// </summary>
        ScheduleData? IOutboundSyncRepositoryImpl.GetScheduleDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted)
        {
            return GetScheduleDataByAttachmentFileSetIdOrNull(attachmentFileSetId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ScheduleData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ScheduleData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for schedules matches ServerScheduleId. It removes only the
        /// schedule row, not its stamp.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteSchedule(ScheduleId id)
        {
            var rawServerId = ScheduleId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleRealmObjectV1>(x => x.ServerScheduleId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for schedules matches ScheduleId and reaches schedules that exist
        /// only locally.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteSchedule(ClientScheduleId id)
        {
            var rawClientId = ClientScheduleId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleRealmObjectV1>(x => x.ScheduleId == rawClientId);
        }

        /// <summary>
        /// The schedule row is found by ClientScheduleId and gets its server id and state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateScheduleServerIdAndSynchronizationState(ClientScheduleId clientId, ScheduleId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ScheduleRealmObjectV1>(ClientScheduleId.UnsafeGetValue(clientId));
            robj.ServerScheduleId = ScheduleId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Schedule family labels are found here by server id. The method below finds them by
        /// family type, family id and label definition.
        /// </summary>
        ScheduleFamilyLabelData? IOutboundSyncRepositoryImpl.GetScheduleFamilyLabelDataOrNull(ScheduleFamilyLabelId id, bool ignoreDeleted)
        {
            var rawServerId = ScheduleFamilyLabelId.UnsafeGetValue(id);
            return EnumerateScheduleFamilyLabelData(x => x.ServerScheduleFamilyLabelId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// The family id can be one of three id kinds, and scheduleFamilyType must name the
        /// matching kind.
        /// </summary>
        ScheduleFamilyLabelData? IOutboundSyncRepositoryImpl.GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(ScheduleFamilyType scheduleFamilyType, AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> scheduleFamilyId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId, bool ignoreDeleted)
        {
            // This is a pass-through to the inherited helper. Both the family id and the label
            // definition are client ids, so a label can be matched before either side is synced.
            return GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(scheduleFamilyType, scheduleFamilyId, calendarLabelDefinitionId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ScheduleFamilyLabelData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ScheduleFamilyLabelData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for family labels matches ServerScheduleFamilyLabelId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteScheduleFamilyLabel(ScheduleFamilyLabelId id)
        {
            var rawServerId = ScheduleFamilyLabelId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleFamilyLabelRealmObjectV1>(x =>
                x.ServerScheduleFamilyLabelId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for family labels matches ScheduleFamilyLabelId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteScheduleFamilyLabel(ClientScheduleFamilyLabelId id)
        {
            var rawClientId = ClientScheduleFamilyLabelId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleFamilyLabelRealmObjectV1>(x => x.ScheduleFamilyLabelId == rawClientId);
        }

        /// <summary>
        /// The label row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateScheduleFamilyLabelServerIdAndSynchronizationState(ClientScheduleFamilyLabelId clientId, ScheduleFamilyLabelId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ScheduleFamilyLabelRealmObjectV1>(ClientScheduleFamilyLabelId.UnsafeGetValue(clientId));
            robj.ServerScheduleFamilyLabelId = ScheduleFamilyLabelId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Schedule reminders are found only by their own server id here.
        /// </summary>
        ScheduleReminderData? IOutboundSyncRepositoryImpl.GetScheduleReminderDataOrNull(ScheduleReminderId id, bool ignoreDeleted)
        {
            var rawServerId = ScheduleReminderId.UnsafeGetValue(id);
            return EnumerateScheduleReminderData(x => x.ServerScheduleReminderId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ScheduleReminderData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ScheduleReminderData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Schedule reminders have only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteScheduleReminder(ScheduleReminderId id)
        {
            var rawServerId = ScheduleReminderId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleReminderRealmObjectV1>(x => x.ServerScheduleReminderId == rawServerId);
        }

        /// <summary>
        /// The reminder row is found by ClientScheduleReminderId and gets its server id and state
        /// together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateScheduleReminderServerIdAndSynchronizationState(ClientScheduleReminderId clientId, ScheduleReminderId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ScheduleReminderRealmObjectV1>(ClientScheduleReminderId.UnsafeGetValue(clientId));
            robj.ServerScheduleReminderId = ScheduleReminderId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// This is a pass-through to the inherited helper, with the schedule's client id as the
        /// key. The update below finds the stamp row by the same key.
        /// </summary>
        ScheduleStampData? IOutboundSyncRepositoryImpl.GetScheduleStampDataOrNull(ClientScheduleId id, bool ignoreDeleted)
        {
            return GetScheduleStampDataOrNull(id, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ScheduleStampData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ScheduleStampData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The stamp row keeps the schedule's server id in ServerScheduleId, so this removes the
        /// stamp of the schedule with that server id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteScheduleStamp(ScheduleId id)
        {
            var rawServerId = ScheduleId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleStampRealmObjectV1>(x =>
                x.ServerScheduleId == rawServerId);
        }

        void IOutboundSyncRepositoryImpl.UpdateScheduleStampServerIdAndSynchronizationState(ClientScheduleId clientId, ScheduleId serverId, SynchronizationState state)
        {
            // The schedule stamp is keyed by the schedule's client id, so there is one stamp row
            // per schedule.
            var robj = FindRealmObject<ScheduleStampRealmObjectV1>(ClientScheduleId.UnsafeGetValue(clientId));
            robj.ServerScheduleId = ScheduleId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Schedule templates are found only by their own server id. Their labels and position are
        /// found through the template's client id.
        /// </summary>
        ScheduleTemplateData? IOutboundSyncRepositoryImpl.GetScheduleTemplateDataOrNull(ScheduleTemplateId id, bool ignoreDeleted)
        {
            var rawServerId = ScheduleTemplateId.UnsafeGetValue(id);
            return EnumerateScheduleTemplateData(x => x.ServerScheduleTemplateId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ScheduleTemplateData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ScheduleTemplateData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Removes only the template row. The label, position and reminder rows of the template
        /// have their own delete methods.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteScheduleTemplate(ScheduleTemplateId id)
        {
            var rawServerId = ScheduleTemplateId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleTemplateRealmObjectV1>(x => x.ServerScheduleTemplateId == rawServerId);
        }

        /// <summary>
        /// The template row is found by ClientScheduleTemplateId, then gets its server id and
        /// state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateScheduleTemplateServerIdAndSynchronizationState(ClientScheduleTemplateId clientId, ScheduleTemplateId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ScheduleTemplateRealmObjectV1>(ClientScheduleTemplateId.UnsafeGetValue(clientId));
            robj.ServerScheduleTemplateId = ScheduleTemplateId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Template labels are found here by server id. The method below finds them by template and
        /// label definition.
        /// </summary>
        ScheduleTemplateLabelData? IOutboundSyncRepositoryImpl.GetScheduleTemplateLabelDataOrNull(ScheduleTemplateLabelId id, bool ignoreDeleted)
        {
            var rawServerId = ScheduleTemplateLabelId.UnsafeGetValue(id);
            return EnumerateScheduleTemplateLabelData(x => x.ServerScheduleTemplateLabelId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// This is a pass-through to the inherited helper. Both parts of the key are client ids, so
        /// the match works before either the template or the definition has a server id.
        /// </summary>
        ScheduleTemplateLabelData? IOutboundSyncRepositoryImpl.GetScheduleTemplateLabelDataByScheduleTemplateIdAndCalendarLabelDefinitionIdOrNull(ClientScheduleTemplateId scheduleTemplateId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId, bool ignoreDeleted)
        {
            return GetScheduleTemplateLabelDataByScheduleTemplateIdAndCalendarLabelDefinitionIdOrNull(scheduleTemplateId, calendarLabelDefinitionId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ScheduleTemplateLabelData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ScheduleTemplateLabelData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for template labels matches ServerScheduleTemplateLabelId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteScheduleTemplateLabel(ScheduleTemplateLabelId id)
        {
            var rawServerId = ScheduleTemplateLabelId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleTemplateLabelRealmObjectV1>(x =>
                x.ServerScheduleTemplateLabelId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for template labels matches ScheduleTemplateLabelId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteScheduleTemplateLabel(ClientScheduleTemplateLabelId id)
        {
            var rawClientId = ClientScheduleTemplateLabelId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleTemplateLabelRealmObjectV1>(x => x.ScheduleTemplateLabelId == rawClientId);
        }

        /// <summary>
        /// The label row is found by its own client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateScheduleTemplateLabelServerIdAndSynchronizationState(ClientScheduleTemplateLabelId clientId, ScheduleTemplateLabelId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ScheduleTemplateLabelRealmObjectV1>(ClientScheduleTemplateLabelId.UnsafeGetValue(clientId));
            robj.ServerScheduleTemplateLabelId = ScheduleTemplateLabelId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// This is a pass-through to the inherited helper, with the template's client id as the
        /// key, the way stamp rows are keyed by their parent.
        /// </summary>
        ScheduleTemplatePositionData? IOutboundSyncRepositoryImpl.GetScheduleTemplatePositionDataOrNull(ClientScheduleTemplateId id, bool ignoreDeleted)
        {
            return GetScheduleTemplatePositionDataOrNull(id, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ScheduleTemplatePositionData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ScheduleTemplatePositionData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The position row keeps the template's server id in ServerScheduleTemplateId, so this
        /// removes the position of the template with that id.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteScheduleTemplatePosition(ScheduleTemplateId id)
        {
            var rawServerId = ScheduleTemplateId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleTemplatePositionRealmObjectV1>(x =>
                x.ServerScheduleTemplateId == rawServerId);
        }

        void IOutboundSyncRepositoryImpl.UpdateScheduleTemplatePositionServerIdAndSynchronizationState(ClientScheduleTemplateId clientId, ScheduleTemplateId serverId, SynchronizationState state)
        {
            // The template position is keyed by the template's client id, so there is one position
            // row per template.
            var robj = FindRealmObject<ScheduleTemplatePositionRealmObjectV1>(ClientScheduleTemplateId.UnsafeGetValue(clientId));
            robj.ServerScheduleTemplateId = ScheduleTemplateId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Template reminders are found only by their own server id here.
        /// </summary>
        ScheduleTemplateReminderData? IOutboundSyncRepositoryImpl.GetScheduleTemplateReminderDataOrNull(ScheduleTemplateReminderId id, bool ignoreDeleted)
        {
            var rawServerId = ScheduleTemplateReminderId.UnsafeGetValue(id);
            return EnumerateScheduleTemplateReminderData(x => x.ServerScheduleTemplateReminderId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] ScheduleTemplateReminderData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] ScheduleTemplateReminderData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Template reminders have only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteScheduleTemplateReminder(ScheduleTemplateReminderId id)
        {
            var rawServerId = ScheduleTemplateReminderId.UnsafeGetValue(id);
            RemoveRealmObject<ScheduleTemplateReminderRealmObjectV1>(x =>
                x.ServerScheduleTemplateReminderId == rawServerId);
        }

        /// <summary>
        /// The reminder row is found by its client id and gets its server id and state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateScheduleTemplateReminderServerIdAndSynchronizationState(ClientScheduleTemplateReminderId clientId, ScheduleTemplateReminderId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<ScheduleTemplateReminderRealmObjectV1>(ClientScheduleTemplateReminderId.UnsafeGetValue(clientId));
            robj.ServerScheduleTemplateReminderId = ScheduleTemplateReminderId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Standalone stamps are found only by their own server id. This class has no natural-key
        /// lookup and no client-id delete for them.
        /// </summary>
        StandaloneStampData? IOutboundSyncRepositoryImpl.GetStandaloneStampDataOrNull(StandaloneStampId id, bool ignoreDeleted)
        {
            var rawServerId = StandaloneStampId.UnsafeGetValue(id);
            return EnumerateStandaloneStampData(x => x.ServerStandaloneStampId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] StandaloneStampData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] StandaloneStampData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Removes standalone stamp rows whose ServerStandaloneStampId matches.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteStandaloneStamp(StandaloneStampId id)
        {
            var rawServerId = StandaloneStampId.UnsafeGetValue(id);
            RemoveRealmObject<StandaloneStampRealmObjectV1>(x => x.ServerStandaloneStampId == rawServerId);
        }

        /// <summary>
        /// The stamp row is found by ClientStandaloneStampId, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateStandaloneStampServerIdAndSynchronizationState(ClientStandaloneStampId clientId, StandaloneStampId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<StandaloneStampRealmObjectV1>(ClientStandaloneStampId.UnsafeGetValue(clientId));
            robj.ServerStandaloneStampId = StandaloneStampId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        TaskData? IOutboundSyncRepositoryImpl.GetTaskDataOrNull(TaskId id, bool ignoreDeleted)
        {
            var rawServerId = TaskId.UnsafeGetValue(id);
            // The null ordering is cast so the compiler picks the EnumerateTaskData overload that
            // takes a Task ordering expression.
            return EnumerateTaskData(x => x.ServerTaskId == rawServerId, (Expression<Func<TaskRealmObjectV1, object>>)null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// This is a pass-through to the inherited helper that finds a task by the client id of its
        /// attachment file set.
        /// </summary>
        TaskData? IOutboundSyncRepositoryImpl.GetTaskDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted)
        {
            return GetTaskDataByAttachmentFileSetIdOrNull(attachmentFileSetId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] TaskData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] TaskData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for tasks matches ServerTaskId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteTask(TaskId id)
        {
            var rawServerId = TaskId.UnsafeGetValue(id);
            RemoveRealmObject<TaskRealmObjectV1>(x => x.ServerTaskId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for tasks matches TaskId, so it reaches tasks that were never
        /// synced.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteTask(ClientTaskId id)
        {
            var rawClientId = ClientTaskId.UnsafeGetValue(id);
            RemoveRealmObject<TaskRealmObjectV1>(x => x.TaskId == rawClientId);
        }

        /// <summary>
        /// The task row is found by ClientTaskId and gets its server id and state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateTaskServerIdAndSynchronizationState(ClientTaskId clientId, TaskId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<TaskRealmObjectV1>(ClientTaskId.UnsafeGetValue(clientId));
            robj.ServerTaskId = TaskId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Task family labels are found here by server id. The method below finds them by family
        /// type, family id, label type and label definition.
        /// </summary>
        TaskFamilyLabelData? IOutboundSyncRepositoryImpl.GetTaskFamilyLabelDataOrNull(TaskFamilyLabelId id, bool ignoreDeleted)
        {
            var rawServerId = TaskFamilyLabelId.UnsafeGetValue(id);
            return EnumerateTaskFamilyLabelData(x => x.ServerTaskFamilyLabelId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// projectLabelDefinitionId can be null, so the lookup can match a label that has no
        /// project label definition.
        /// </summary>
        TaskFamilyLabelData? IOutboundSyncRepositoryImpl.GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(TaskFamilyType taskFamilyType, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId, ProjectLabelType labelType, ClientProjectGlobalLabelDefinitionId projectLabelDefinitionId, bool ignoreDeleted)
        {
            // This is a pass-through to the inherited helper. All four key parts are passed
            // unchanged, including the label type, which takes part in the match.
            return GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(taskFamilyType, taskFamilyId, labelType, projectLabelDefinitionId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] TaskFamilyLabelData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] TaskFamilyLabelData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for task family labels matches ServerTaskFamilyLabelId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteTaskFamilyLabel(TaskFamilyLabelId id)
        {
            var rawServerId = TaskFamilyLabelId.UnsafeGetValue(id);
            RemoveRealmObject<TaskFamilyLabelRealmObjectV1>(x => x.ServerTaskFamilyLabelId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for task family labels matches TaskFamilyLabelId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteTaskFamilyLabel(ClientTaskFamilyLabelId id)
        {
            var rawClientId = ClientTaskFamilyLabelId.UnsafeGetValue(id);
            RemoveRealmObject<TaskFamilyLabelRealmObjectV1>(x => x.TaskFamilyLabelId == rawClientId);
        }

        /// <summary>
        /// The label row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateTaskFamilyLabelServerIdAndSynchronizationState(ClientTaskFamilyLabelId clientId, TaskFamilyLabelId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<TaskFamilyLabelRealmObjectV1>(ClientTaskFamilyLabelId.UnsafeGetValue(clientId));
            robj.ServerTaskFamilyLabelId = TaskFamilyLabelId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Task reminders are found only by their own server id here.
        /// </summary>
        TaskReminderData? IOutboundSyncRepositoryImpl.GetTaskReminderDataOrNull(TaskReminderId id, bool ignoreDeleted)
        {
            var rawServerId = TaskReminderId.UnsafeGetValue(id);
            return EnumerateTaskReminderData(x => x.ServerTaskReminderId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] TaskReminderData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] TaskReminderData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Task reminders have only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteTaskReminder(TaskReminderId id)
        {
            var rawServerId = TaskReminderId.UnsafeGetValue(id);
            RemoveRealmObject<TaskReminderRealmObjectV1>(x => x.ServerTaskReminderId == rawServerId);
        }

        /// <summary>
        /// The reminder row is found by ClientTaskReminderId and gets its server id and state
        /// together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateTaskReminderServerIdAndSynchronizationState(ClientTaskReminderId clientId, TaskReminderId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<TaskReminderRealmObjectV1>(ClientTaskReminderId.UnsafeGetValue(clientId));
            robj.ServerTaskReminderId = TaskReminderId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Takes a UserId where the other GetXDataOrNull methods take a server id, and passes it to
        /// the inherited helper together with ignoreDeleted.
        /// </summary>
        UserAppPreferenceData? IOutboundSyncRepositoryImpl.GetUserAppPreferenceDataOrNull(UserId id, bool ignoreDeleted)
        {
            return GetUserAppPreferenceDataOrNull(id, ignoreDeleted);
        }

        /// <summary>
        /// The app preference record is inserted whole. Its key is the UserId it carries.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserAppPreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserAppPreferenceData data)
        {
            UpdateData(data, false);
        }

        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserAppPreference(UserId id)
        {
            var rawServerId = UserId.UnsafeGetValue(id);
            // The app preference is keyed by UserId, and the same value is used both locally and
            // on the server. That is why no server id is stored for it.
            RemoveRealmObject<UserAppPreferenceRealmObjectV1>(x => x.UserId == rawServerId);
        }

        /// <summary>
        /// Only the state is written, because the key is the UserId, which is already shared with
        /// the server.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserAppPreferenceSynchronizationState(UserId clientId, SynchronizationState state)
        {
            // The parameter is named clientId but has the type UserId, the same value the lookup
            // and the delete above take. No server id column is written here.
            var robj = FindRealmObject<UserAppPreferenceRealmObjectV1>(UserId.UnsafeGetValue(clientId));
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Attachment file preferences are found here by server id. The method below finds them by
        /// user and attachment file.
        /// </summary>
        UserAttachmentFilePreferenceData? IOutboundSyncRepositoryImpl.GetUserAttachmentFilePreferenceDataOrNull(UserAttachmentFilePreferenceId id, bool ignoreDeleted)
        {
            var rawServerId = UserAttachmentFilePreferenceId.UnsafeGetValue(id);
            return EnumerateUserAttachmentFilePreferenceData(x => x.ServerUserAttachmentFilePreferenceId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// This is a pass-through to the inherited helper. The file is given by its client id, so a
        /// preference can be matched before the file has a server id.
        /// </summary>
        UserAttachmentFilePreferenceData? IOutboundSyncRepositoryImpl.GetUserAttachmentFilePreferenceDataByUserIdAndAttachmentFileIdOrNull(UserId userId, ClientAttachmentFileId attachmentFileId, bool ignoreDeleted)
        {
            return GetUserAttachmentFilePreferenceDataByUserIdAndAttachmentFileIdOrNull(userId, attachmentFileId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserAttachmentFilePreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserAttachmentFilePreferenceData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for attachment file preferences.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserAttachmentFilePreference(UserAttachmentFilePreferenceId id)
        {
            var rawServerId = UserAttachmentFilePreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserAttachmentFilePreferenceRealmObjectV1>(x =>
                x.ServerUserAttachmentFilePreferenceId == rawServerId);
        }

        /// <summary>
        /// The client-id delete matches UserAttachmentFilePreferenceId and reaches rows that were
        /// never synced.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserAttachmentFilePreference(ClientUserAttachmentFilePreferenceId id)
        {
            var rawClientId = ClientUserAttachmentFilePreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserAttachmentFilePreferenceRealmObjectV1>(x =>
                x.UserAttachmentFilePreferenceId == rawClientId);
        }

        /// <summary>
        /// The preference row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserAttachmentFilePreferenceServerIdAndSynchronizationState(ClientUserAttachmentFilePreferenceId clientId, UserAttachmentFilePreferenceId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserAttachmentFilePreferenceRealmObjectV1>(ClientUserAttachmentFilePreferenceId.UnsafeGetValue(clientId));
            robj.ServerUserAttachmentFilePreferenceId = UserAttachmentFilePreferenceId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// All-day reminder defaults are found only by server id. This class has no natural-key
        /// lookup and no client-id delete for them.
        /// </summary>
        UserDefaultAllDayReminderPreferenceData? IOutboundSyncRepositoryImpl.GetUserDefaultAllDayReminderPreferenceDataOrNull(UserDefaultAllDayReminderPreferenceId id, bool ignoreDeleted)
        {
            var rawServerId = UserDefaultAllDayReminderPreferenceId.UnsafeGetValue(id);
            return EnumerateUserDefaultAllDayReminderPreferenceData(x => x.ServerUserDefaultAllDayReminderPreferenceId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserDefaultAllDayReminderPreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserDefaultAllDayReminderPreferenceData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Removes all-day reminder default rows whose server id matches.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserDefaultAllDayReminderPreference(UserDefaultAllDayReminderPreferenceId id)
        {
            var rawServerId = UserDefaultAllDayReminderPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserDefaultAllDayReminderPreferenceRealmObjectV1>(x =>
                x.ServerUserDefaultAllDayReminderPreferenceId == rawServerId);
        }

        /// <summary>
        /// The row is found by its client id and gets its server id and state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserDefaultAllDayReminderPreferenceServerIdAndSynchronizationState(ClientUserDefaultAllDayReminderPreferenceId clientId, UserDefaultAllDayReminderPreferenceId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserDefaultAllDayReminderPreferenceRealmObjectV1>(ClientUserDefaultAllDayReminderPreferenceId.UnsafeGetValue(clientId));
            robj.ServerUserDefaultAllDayReminderPreferenceId = UserDefaultAllDayReminderPreferenceId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Default label preferences are found here by server id. The method below finds them by
        /// user, target and label definition.
        /// </summary>
        UserDefaultCalendarLabelDefinitionPreferenceData? IOutboundSyncRepositoryImpl.GetUserDefaultCalendarLabelDefinitionPreferenceDataOrNull(UserDefaultCalendarLabelDefinitionPreferenceId id, bool ignoreDeleted)
        {
            var rawServerId = UserDefaultCalendarLabelDefinitionPreferenceId.UnsafeGetValue(id);
            return EnumerateUserDefaultCalendarLabelDefinitionPreferenceData(x => x.ServerUserDefaultCalendarLabelDefinitionPreferenceId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// The natural key is the user, the target and the label definition together.
        /// </summary>
        UserDefaultCalendarLabelDefinitionPreferenceData? IOutboundSyncRepositoryImpl.GetUserDefaultCalendarLabelDefinitionPreferenceDataByUserIdAndDefaultCalendarLabelTargetAndCalendarLabelDefinitionIdOrNull(UserId userId, DefaultCalendarLabelTarget defaultCalendarLabelTarget, ClientCalendarLabelDefinitionId calendarLabelDefinitionId, bool ignoreDeleted)
        {
            // This is a pass-through to the inherited helper. The label definition is given by its
            // client id.
            return GetUserDefaultCalendarLabelDefinitionPreferenceDataByUserIdAndDefaultCalendarLabelTargetAndCalendarLabelDefinitionIdOrNull(userId, defaultCalendarLabelTarget, calendarLabelDefinitionId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserDefaultCalendarLabelDefinitionPreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserDefaultCalendarLabelDefinitionPreferenceData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for default label preferences.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserDefaultCalendarLabelDefinitionPreference(UserDefaultCalendarLabelDefinitionPreferenceId id)
        {
            var rawServerId = UserDefaultCalendarLabelDefinitionPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1>(x =>
                x.ServerUserDefaultCalendarLabelDefinitionPreferenceId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for default label preferences matches
        /// UserDefaultCalendarLabelDefinitionPreferenceId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserDefaultCalendarLabelDefinitionPreference(ClientUserDefaultCalendarLabelDefinitionPreferenceId id)
        {
            var rawClientId = ClientUserDefaultCalendarLabelDefinitionPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1>(x =>
                x.UserDefaultCalendarLabelDefinitionPreferenceId == rawClientId);
        }

        /// <summary>
        /// The preference row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserDefaultCalendarLabelDefinitionPreferenceServerIdAndSynchronizationState(ClientUserDefaultCalendarLabelDefinitionPreferenceId clientId, UserDefaultCalendarLabelDefinitionPreferenceId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1>(ClientUserDefaultCalendarLabelDefinitionPreferenceId.UnsafeGetValue(clientId));
            robj.ServerUserDefaultCalendarLabelDefinitionPreferenceId = UserDefaultCalendarLabelDefinitionPreferenceId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Schedule reminder defaults are found only by server id here.
        /// </summary>
        UserDefaultScheduleReminderPreferenceData? IOutboundSyncRepositoryImpl.GetUserDefaultScheduleReminderPreferenceDataOrNull(UserDefaultScheduleReminderPreferenceId id, bool ignoreDeleted)
        {
            var rawServerId = UserDefaultScheduleReminderPreferenceId.UnsafeGetValue(id);
            return EnumerateUserDefaultScheduleReminderPreferenceData(x => x.ServerUserDefaultScheduleReminderPreferenceId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserDefaultScheduleReminderPreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserDefaultScheduleReminderPreferenceData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Schedule reminder defaults have only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserDefaultScheduleReminderPreference(UserDefaultScheduleReminderPreferenceId id)
        {
            var rawServerId = UserDefaultScheduleReminderPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserDefaultScheduleReminderPreferenceRealmObjectV1>(x =>
                x.ServerUserDefaultScheduleReminderPreferenceId == rawServerId);
        }

        /// <summary>
        /// The row is found by its client id and gets its server id and state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserDefaultScheduleReminderPreferenceServerIdAndSynchronizationState(ClientUserDefaultScheduleReminderPreferenceId clientId, UserDefaultScheduleReminderPreferenceId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserDefaultScheduleReminderPreferenceRealmObjectV1>(ClientUserDefaultScheduleReminderPreferenceId.UnsafeGetValue(clientId));
            robj.ServerUserDefaultScheduleReminderPreferenceId = UserDefaultScheduleReminderPreferenceId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// External schedule history rows are found only by their own server id here.
        /// </summary>
        UserExternalScheduleHistoryData? IOutboundSyncRepositoryImpl.GetUserExternalScheduleHistoryDataOrNull(UserExternalScheduleHistoryId id, bool ignoreDeleted)
        {
            var rawServerId = UserExternalScheduleHistoryId.UnsafeGetValue(id);
            return EnumerateUserExternalScheduleHistoryData(x => x.ServerUserExternalScheduleHistoryId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserExternalScheduleHistoryData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserExternalScheduleHistoryData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// External schedule history has only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserExternalScheduleHistory(UserExternalScheduleHistoryId id)
        {
            var rawServerId = UserExternalScheduleHistoryId.UnsafeGetValue(id);
            RemoveRealmObject<UserExternalScheduleHistoryRealmObjectV1>(x =>
                x.ServerUserExternalScheduleHistoryId == rawServerId);
        }

        /// <summary>
        /// The history row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserExternalScheduleHistoryServerIdAndSynchronizationState(ClientUserExternalScheduleHistoryId clientId, UserExternalScheduleHistoryId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserExternalScheduleHistoryRealmObjectV1>(ClientUserExternalScheduleHistoryId.UnsafeGetValue(clientId));
            robj.ServerUserExternalScheduleHistoryId = UserExternalScheduleHistoryId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Like the app preference, this lookup is keyed by UserId and passes ignoreDeleted through
        /// to the inherited helper.
        /// </summary>
        UserPreferenceData? IOutboundSyncRepositoryImpl.GetUserPreferenceDataOrNull(UserId id, bool ignoreDeleted)
        {
            return GetUserPreferenceDataOrNull(id, ignoreDeleted);
        }

        /// <summary>
        /// The user preference record is inserted whole. Its key is the UserId it carries.
        /// </summary>
        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserPreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserPreferenceData data)
        {
            UpdateData(data, false);
        }

        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserPreference(UserId id)
        {
            var rawServerId = UserId.UnsafeGetValue(id);
            // Keyed by UserId like the app preference, so no separate server id exists.
            RemoveRealmObject<UserPreferenceRealmObjectV1>(x => x.UserId == rawServerId);
        }

        /// <summary>
        /// Only the state changes, because the UserId already identifies this row on the server.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserPreferenceSynchronizationState(UserId clientId, SynchronizationState state)
        {
            // The row is found with the raw UserId and only its state is written. No server id
            // column is set for this kind.
            var robj = FindRealmObject<UserPreferenceRealmObjectV1>(UserId.UnsafeGetValue(clientId));
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Read-only calendar preferences are found here by server id. The method below finds them
        /// by read-only calendar id.
        /// </summary>
        UserReadOnlyCalendarPreferenceData? IOutboundSyncRepositoryImpl.GetUserReadOnlyCalendarPreferenceDataOrNull(UserReadOnlyCalendarPreferenceId id, bool ignoreDeleted)
        {
            var rawServerId = UserReadOnlyCalendarPreferenceId.UnsafeGetValue(id);
            return EnumerateUserReadOnlyCalendarPreferenceData(x => x.ServerUserReadOnlyCalendarPreferenceId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// Looked up by the read-only calendar id, which has no client-side counterpart.
        /// </summary>
        UserReadOnlyCalendarPreferenceData? IOutboundSyncRepositoryImpl.GetUserReadOnlyCalendarPreferenceDataByReadOnlyCalendarIdOrNull(ReadOnlyCalendarId readOnlyCalendarId, bool ignoreDeleted)
        {
            // This is a pass-through to the inherited helper, keyed by ReadOnlyCalendarId, which
            // is also one of the alternatives in a calendar set item's id.
            return GetUserReadOnlyCalendarPreferenceDataByReadOnlyCalendarIdOrNull(readOnlyCalendarId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserReadOnlyCalendarPreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserReadOnlyCalendarPreferenceData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for read-only calendar preferences.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserReadOnlyCalendarPreference(UserReadOnlyCalendarPreferenceId id)
        {
            var rawServerId = UserReadOnlyCalendarPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserReadOnlyCalendarPreferenceRealmObjectV1>(x =>
                x.ServerUserReadOnlyCalendarPreferenceId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for read-only calendar preferences matches
        /// UserReadOnlyCalendarPreferenceId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserReadOnlyCalendarPreference(ClientUserReadOnlyCalendarPreferenceId id)
        {
            var rawClientId = ClientUserReadOnlyCalendarPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserReadOnlyCalendarPreferenceRealmObjectV1>(x =>
                x.UserReadOnlyCalendarPreferenceId == rawClientId);
        }

        /// <summary>
        /// The preference row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserReadOnlyCalendarPreferenceServerIdAndSynchronizationState(ClientUserReadOnlyCalendarPreferenceId clientId, UserReadOnlyCalendarPreferenceId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserReadOnlyCalendarPreferenceRealmObjectV1>(ClientUserReadOnlyCalendarPreferenceId.UnsafeGetValue(clientId));
            robj.ServerUserReadOnlyCalendarPreferenceId = UserReadOnlyCalendarPreferenceId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Routine family preferences are found here by server id. The method below finds them by
        /// family type and family id.
        /// </summary>
        UserRoutineFamilyPreferenceData? IOutboundSyncRepositoryImpl.GetUserRoutineFamilyPreferenceDataOrNull(UserRoutineFamilyPreferenceId id, bool ignoreDeleted)
        {
            var rawServerId = UserRoutineFamilyPreferenceId.UnsafeGetValue(id);
            return EnumerateUserRoutineFamilyPreferenceData(x => x.ServerUserRoutineFamilyPreferenceId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// The family id can be one of two id kinds, and routineFamilyType must name the matching
        /// kind.
        /// </summary>
        UserRoutineFamilyPreferenceData? IOutboundSyncRepositoryImpl.GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType routineFamilyType, AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> routineFamilyId, bool ignoreDeleted)
        {
            // This is a pass-through to the inherited helper, with the family id given as a
            // routine or anomaly routine client id.
            return GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(routineFamilyType, routineFamilyId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserRoutineFamilyPreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserRoutineFamilyPreferenceData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for routine family preferences.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserRoutineFamilyPreference(UserRoutineFamilyPreferenceId id)
        {
            var rawServerId = UserRoutineFamilyPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserRoutineFamilyPreferenceRealmObjectV1>(x =>
                x.ServerUserRoutineFamilyPreferenceId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for routine family preferences matches
        /// UserRoutineFamilyPreferenceId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserRoutineFamilyPreference(ClientUserRoutineFamilyPreferenceId id)
        {
            var rawClientId = ClientUserRoutineFamilyPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserRoutineFamilyPreferenceRealmObjectV1>(x =>
                x.UserRoutineFamilyPreferenceId == rawClientId);
        }

        /// <summary>
        /// The preference row is found by its client id and gets its server id and state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserRoutineFamilyPreferenceServerIdAndSynchronizationState(ClientUserRoutineFamilyPreferenceId clientId, UserRoutineFamilyPreferenceId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserRoutineFamilyPreferenceRealmObjectV1>(ClientUserRoutineFamilyPreferenceId.UnsafeGetValue(clientId));
            robj.ServerUserRoutineFamilyPreferenceId = UserRoutineFamilyPreferenceId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Schedule history rows are found only by their own server id here.
        /// </summary>
        UserScheduleHistoryData? IOutboundSyncRepositoryImpl.GetUserScheduleHistoryDataOrNull(UserScheduleHistoryId id, bool ignoreDeleted)
        {
            var rawServerId = UserScheduleHistoryId.UnsafeGetValue(id);
            return EnumerateUserScheduleHistoryData(x => x.ServerUserScheduleHistoryId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserScheduleHistoryData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserScheduleHistoryData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// Schedule history has only a server-id delete in this class.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserScheduleHistory(UserScheduleHistoryId id)
        {
            var rawServerId = UserScheduleHistoryId.UnsafeGetValue(id);
            RemoveRealmObject<UserScheduleHistoryRealmObjectV1>(x =>
                x.ServerUserScheduleHistoryId == rawServerId);
        }

        /// <summary>
        /// The history row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserScheduleHistoryServerIdAndSynchronizationState(ClientUserScheduleHistoryId clientId, UserScheduleHistoryId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserScheduleHistoryRealmObjectV1>(ClientUserScheduleHistoryId.UnsafeGetValue(clientId));
            robj.ServerUserScheduleHistoryId = UserScheduleHistoryId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Special object references are found here by server id. The method below finds them by
        /// reference type.
        /// </summary>
        UserSpecialObjectReferenceData? IOutboundSyncRepositoryImpl.GetUserSpecialObjectReferenceDataOrNull(UserSpecialObjectReferenceId id, bool ignoreDeleted)
        {
            var rawServerId = UserSpecialObjectReferenceId.UnsafeGetValue(id);
            return EnumerateUserSpecialObjectReferenceData(x => x.ServerUserSpecialObjectReferenceId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// At most one row per reference type is expected. A second match makes the SingleOrDefault
        /// behind this lookup throw, if that lookup uses it.
        /// </summary>
        UserSpecialObjectReferenceData? IOutboundSyncRepositoryImpl.GetUserSpecialObjectReferenceDataByObjectReferenceTypeOrNull(SpecialObjectReferenceType objectReferenceType, bool ignoreDeleted)
        {
            return GetUserSpecialObjectReferenceDataByObjectReferenceTypeOrNull(objectReferenceType, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserSpecialObjectReferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserSpecialObjectReferenceData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for special object references.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserSpecialObjectReference(UserSpecialObjectReferenceId id)
        {
            var rawServerId = UserSpecialObjectReferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserSpecialObjectReferenceRealmObjectV1>(x =>
                x.ServerUserSpecialObjectReferenceId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for special object references matches UserSpecialObjectReferenceId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserSpecialObjectReference(ClientUserSpecialObjectReferenceId id)
        {
            var rawClientId = ClientUserSpecialObjectReferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserSpecialObjectReferenceRealmObjectV1>(x =>
                x.UserSpecialObjectReferenceId == rawClientId);
        }

        /// <summary>
        /// Unlike the other id updates, this one leaves SynchronizationState unchanged. A caller
        /// that needs the state changed must set it separately.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserSpecialObjectReferenceServerId(ClientUserSpecialObjectReferenceId clientId, UserSpecialObjectReferenceId serverId)
        {
            var robj = FindRealmObject<UserSpecialObjectReferenceRealmObjectV1>(ClientUserSpecialObjectReferenceId.UnsafeGetValue(clientId));
            robj.ServerUserSpecialObjectReferenceId = UserSpecialObjectReferenceId.UnsafeGetValue(serverId);
        }

        /// <summary>
        /// Stamp history rows are found here by server id. The method below finds them by stamp id.
        /// </summary>
        UserStampHistoryData? IOutboundSyncRepositoryImpl.GetUserStampHistoryDataOrNull(UserStampHistoryId id, bool ignoreDeleted)
        {
            var rawServerId = UserStampHistoryId.UnsafeGetValue(id);
            return EnumerateUserStampHistoryData(x => x.ServerUserStampHistoryId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        UserStampHistoryData? IOutboundSyncRepositoryImpl.GetUserStampHistoryDataByStampIdOrNull(StampId stampId, bool ignoreDeleted)
        {
            // Looked up by the stamp id, so there is one history row per stamp.
            return GetUserStampHistoryDataByStampIdOrNull(stampId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserStampHistoryData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserStampHistoryData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for stamp history.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserStampHistory(UserStampHistoryId id)
        {
            var rawServerId = UserStampHistoryId.UnsafeGetValue(id);
            RemoveRealmObject<UserStampHistoryRealmObjectV1>(x => x.ServerUserStampHistoryId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for stamp history matches UserStampHistoryId and reaches rows that
        /// were never synced.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserStampHistory(ClientUserStampHistoryId id)
        {
            var rawClientId = ClientUserStampHistoryId.UnsafeGetValue(id);
            RemoveRealmObject<UserStampHistoryRealmObjectV1>(x => x.UserStampHistoryId == rawClientId);
        }

        /// <summary>
        /// The history row is found by its client id and gets its server id and state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserStampHistoryServerIdAndSynchronizationState(ClientUserStampHistoryId clientId, UserStampHistoryId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserStampHistoryRealmObjectV1>(ClientUserStampHistoryId.UnsafeGetValue(clientId));
            robj.ServerUserStampHistoryId = UserStampHistoryId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Stamp set positions are found here by server id. The method below finds them by stamp
        /// set id.
        /// </summary>
        UserStampSetPositionData? IOutboundSyncRepositoryImpl.GetUserStampSetPositionDataOrNull(UserStampSetPositionId id, bool ignoreDeleted)
        {
            var rawServerId = UserStampSetPositionId.UnsafeGetValue(id);
            return EnumerateUserStampSetPositionData(x => x.ServerUserStampSetPositionId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        UserStampSetPositionData? IOutboundSyncRepositoryImpl.GetUserStampSetPositionDataByStampSetIdOrNull(StampSetId stampSetId, bool ignoreDeleted)
        {
            // Looked up by the stamp set id, so there is one position row per stamp set.
            return GetUserStampSetPositionDataByStampSetIdOrNull(stampSetId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserStampSetPositionData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserStampSetPositionData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for stamp set positions.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserStampSetPosition(UserStampSetPositionId id)
        {
            var rawServerId = UserStampSetPositionId.UnsafeGetValue(id);
            RemoveRealmObject<UserStampSetPositionRealmObjectV1>(x =>
                x.ServerUserStampSetPositionId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for stamp set positions matches UserStampSetPositionId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserStampSetPosition(ClientUserStampSetPositionId id)
        {
            var rawClientId = ClientUserStampSetPositionId.UnsafeGetValue(id);
            RemoveRealmObject<UserStampSetPositionRealmObjectV1>(x => x.UserStampSetPositionId == rawClientId);
        }

        /// <summary>
        /// The position row is found by its client id, then gets its server id and state.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserStampSetPositionServerIdAndSynchronizationState(ClientUserStampSetPositionId clientId, UserStampSetPositionId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserStampSetPositionRealmObjectV1>(ClientUserStampSetPositionId.UnsafeGetValue(clientId));
            robj.ServerUserStampSetPositionId = UserStampSetPositionId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Task family positions are found here by server id. The method below finds them by family
        /// type and family id.
        /// </summary>
        UserTaskFamilyPositionData? IOutboundSyncRepositoryImpl.GetUserTaskFamilyPositionDataOrNull(UserTaskFamilyPositionId id, bool ignoreDeleted)
        {
            var rawServerId = UserTaskFamilyPositionId.UnsafeGetValue(id);
            return EnumerateUserTaskFamilyPositionData(x => x.ServerUserTaskFamilyPositionId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// The family id can be one of three id kinds, and taskFamilyType must name the matching
        /// kind.
        /// </summary>
        UserTaskFamilyPositionData? IOutboundSyncRepositoryImpl.GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(TaskFamilyType taskFamilyType, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId, bool ignoreDeleted)
        {
            // This is a pass-through to the inherited helper. The family id is a task, routine or
            // anomaly routine client id, the same three kinds the task family label lookup
            // accepts.
            return GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(taskFamilyType, taskFamilyId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserTaskFamilyPositionData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserTaskFamilyPositionData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for task family positions.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserTaskFamilyPosition(UserTaskFamilyPositionId id)
        {
            var rawServerId = UserTaskFamilyPositionId.UnsafeGetValue(id);
            RemoveRealmObject<UserTaskFamilyPositionRealmObjectV1>(x =>
                x.ServerUserTaskFamilyPositionId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for task family positions matches UserTaskFamilyPositionId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserTaskFamilyPosition(ClientUserTaskFamilyPositionId id)
        {
            var rawClientId = ClientUserTaskFamilyPositionId.UnsafeGetValue(id);
            RemoveRealmObject<UserTaskFamilyPositionRealmObjectV1>(x => x.UserTaskFamilyPositionId == rawClientId);
        }

        /// <summary>
        /// The position row is found by its client id and gets its server id and state together.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserTaskFamilyPositionServerIdAndSynchronizationState(ClientUserTaskFamilyPositionId clientId, UserTaskFamilyPositionId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserTaskFamilyPositionRealmObjectV1>(ClientUserTaskFamilyPositionId.UnsafeGetValue(clientId));
            robj.ServerUserTaskFamilyPositionId = UserTaskFamilyPositionId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }

        /// <summary>
        /// Task preferences are found here by server id. The method below finds them by task.
        /// </summary>
        UserTaskPreferenceData? IOutboundSyncRepositoryImpl.GetUserTaskPreferenceDataOrNull(UserTaskPreferenceId id, bool ignoreDeleted)
        {
            var rawServerId = UserTaskPreferenceId.UnsafeGetValue(id);
            return EnumerateUserTaskPreferenceData(x => x.ServerUserTaskPreferenceId == rawServerId, null, OrderMode.Ascending, ignoreDeleted).SingleOrDefault();
        }

        /// <summary>
        /// This is a pass-through to the inherited helper. The task is given by its client id, so a
        /// preference can be found for a task that has no server id yet.
        /// </summary>
        UserTaskPreferenceData? IOutboundSyncRepositoryImpl.GetUserTaskPreferenceDataByTaskIdOrNull(ClientTaskId taskId, bool ignoreDeleted)
        {
            return GetUserTaskPreferenceDataByTaskIdOrNull(taskId, ignoreDeleted);
        }

        void IOutboundSyncRepositoryImpl.Insert([NotNull] UserTaskPreferenceData data)
        {
            InsertData(data);
        }

        void IOutboundSyncRepositoryImpl.Update([NotNull] UserTaskPreferenceData data)
        {
            UpdateData(data, false);
        }

        /// <summary>
        /// The server-id delete for task preferences matches ServerUserTaskPreferenceId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserTaskPreference(UserTaskPreferenceId id)
        {
            var rawServerId = UserTaskPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserTaskPreferenceRealmObjectV1>(x => x.ServerUserTaskPreferenceId == rawServerId);
        }

        /// <summary>
        /// The client-id delete for task preferences matches UserTaskPreferenceId.
        /// </summary>
        void IOutboundSyncRepositoryImpl.PhysicalDeleteUserTaskPreference(ClientUserTaskPreferenceId id)
        {
            var rawClientId = ClientUserTaskPreferenceId.UnsafeGetValue(id);
            RemoveRealmObject<UserTaskPreferenceRealmObjectV1>(x => x.UserTaskPreferenceId == rawClientId);
        }

        /// <summary>
        /// The preference row is found by ClientUserTaskPreferenceId. Like the other id updates in
        /// this class, it writes the server id and then the state onto that one row in a single
        /// call.
        /// </summary>
        void IOutboundSyncRepositoryImpl.UpdateUserTaskPreferenceServerIdAndSynchronizationState(ClientUserTaskPreferenceId clientId, UserTaskPreferenceId serverId, SynchronizationState state)
        {
            var robj = FindRealmObject<UserTaskPreferenceRealmObjectV1>(ClientUserTaskPreferenceId.UnsafeGetValue(clientId));
            robj.ServerUserTaskPreferenceId = UserTaskPreferenceId.UnsafeGetValue(serverId);
            robj.SynchronizationState = (int)state;
        }
    }
}
