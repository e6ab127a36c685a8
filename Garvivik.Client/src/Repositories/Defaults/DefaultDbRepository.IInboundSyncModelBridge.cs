/*
 * Gives the inbound synchronization code read-only access to the local Realm database, through
 * explicit implementations of IInboundSyncRepositoryImpl on DefaultDbRepositoryBase. Each entity
 * kind has a pair of queries: one returns every stored object, and the other returns only objects
 * whose synchronization state is anything other than Synchronized. Both queries run at once into
 * an array. Note folders, projects, project folders, project global label definitions, routines,
 * schedules and schedule templates also have a resolver that turns a client id into the server id
 * held on the matching local row. Every member reads through the shared Realm instance and none of
 * them writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults {
  internal abstract partial class DefaultDbRepositoryBase {
    /// <summary>
    /// Maps a client id to a server id in one of three ways. A default client id gives a default
    /// NoteFolderId, not null. Otherwise the row is found by the id's underlying key: a row whose
    /// ServerNoteFolderId is, say, 42 gives NoteFolderId(42). A missing row, or a row whose server
    /// id is still null, gives null, so callers cannot tell those two cases apart. The conditional
    /// operator groups to the right, so the lookup runs only for non-default ids.
    /// </summary>
    NoteFolderId? IInboundSyncRepositoryImpl.ResolveClientNoteFolderIdOrNull(ClientNoteFolderId id) =>
        id == default ? new NoteFolderId() : Realm.Find<NoteFolderRealmObjectV1>(ClientNoteFolderId.UnsafeGetValue(id))?.ServerNoteFolderId is long serverId ? new NoteFolderId(serverId) : default(NoteFolderId?);

    /// <summary>
    /// The enum is cast to int because the stored state is compared as an int. AsEnumerable ends
    /// the Realm query and ToArray runs it right away, so which objects the returned list holds is
    /// fixed when the call is made.
    /// </summary>
    IReadOnlyList<NoteFolderRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedNoteFolderRealmObjects() =>
        Realm.All<NoteFolderRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    /// <summary>
    /// Unfiltered version of the query above. An empty table gives an empty array, never null.
    /// </summary>
    IReadOnlyList<NoteFolderRealmObjectV1> IInboundSyncRepositoryImpl.GetAllNoteFolderRealmObjects() =>
        Realm.All<NoteFolderRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Uses the same three-way mapping as the note folder resolver. A default id gives a default
    /// ProjectId, a row carrying a server id gives that id, and an unknown id or a project with no
    /// server id yet gives null.
    /// </summary>
    ProjectId? IInboundSyncRepositoryImpl.ResolveClientProjectIdOrNull(ClientProjectId id) =>
        id == default ? new ProjectId() : Realm.Find<ProjectRealmObjectV1>(ClientProjectId.UnsafeGetValue(id))?.ServerProjectId is long serverId ? new ProjectId(serverId) : default(ProjectId?);

    /// <summary>
    /// Any state except Synchronized qualifies, so rows in every pending or in-between state come
    /// back together in one array.
    /// </summary>
    IReadOnlyList<ProjectRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedProjectRealmObjects() =>
        Realm.All<ProjectRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    /// <summary>
    /// Returns every project row, synced or not. This is useful when a caller must match incoming
    /// server data against all local projects.
    /// </summary>
    IReadOnlyList<ProjectRealmObjectV1> IInboundSyncRepositoryImpl.GetAllProjectRealmObjects() =>
        Realm.All<ProjectRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Resolves project folders by reading ServerProjectFolderId from the row found by the client
    /// key. It follows the same default, found and null rules.
    /// </summary>
    ProjectFolderId? IInboundSyncRepositoryImpl.ResolveClientProjectFolderIdOrNull(ClientProjectFolderId id) =>
        id == default ? new ProjectFolderId() : Realm.Find<ProjectFolderRealmObjectV1>(ClientProjectFolderId.UnsafeGetValue(id))?.ServerProjectFolderId is long serverId ? new ProjectFolderId(serverId) : default(ProjectFolderId?);

    /// <summary>
    /// Uses the same not-Synchronized filter and immediate materialization as the other
    /// GetNotSynchronized queries.
    /// </summary>
    IReadOnlyList<ProjectFolderRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedProjectFolderRealmObjects() =>
        Realm.All<ProjectFolderRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<ProjectFolderRealmObjectV1> IInboundSyncRepositoryImpl.GetAllProjectFolderRealmObjects() =>
        Realm.All<ProjectFolderRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Resolves global label definitions, reading ServerProjectGlobalLabelDefinitionId. A default
    /// client id still gives a non-null default server id.
    /// </summary>
    ProjectGlobalLabelDefinitionId? IInboundSyncRepositoryImpl.ResolveClientProjectGlobalLabelDefinitionIdOrNull(ClientProjectGlobalLabelDefinitionId id) =>
        id == default ? new ProjectGlobalLabelDefinitionId() : Realm.Find<ProjectGlobalLabelDefinitionRealmObjectV1>(ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(id))?.ServerProjectGlobalLabelDefinitionId is long serverId ? new ProjectGlobalLabelDefinitionId(serverId) : default(ProjectGlobalLabelDefinitionId?);

    IReadOnlyList<ProjectGlobalLabelDefinitionRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedProjectGlobalLabelDefinitionRealmObjects() =>
        Realm.All<ProjectGlobalLabelDefinitionRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<ProjectGlobalLabelDefinitionRealmObjectV1> IInboundSyncRepositoryImpl.GetAllProjectGlobalLabelDefinitionRealmObjects() =>
        Realm.All<ProjectGlobalLabelDefinitionRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Resolves routines. The result is null until the local routine row has a ServerRoutineId.
    /// </summary>
    RoutineId? IInboundSyncRepositoryImpl.ResolveClientRoutineIdOrNull(ClientRoutineId id) =>
        id == default ? new RoutineId() : Realm.Find<RoutineRealmObjectV1>(ClientRoutineId.UnsafeGetValue(id))?.ServerRoutineId is long serverId ? new RoutineId(serverId) : default(RoutineId?);

    IReadOnlyList<RoutineRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedRoutineRealmObjects() =>
        Realm.All<RoutineRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<RoutineRealmObjectV1> IInboundSyncRepositoryImpl.GetAllRoutineRealmObjects() =>
        Realm.All<RoutineRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Routine reminders have only the two list queries in this class and no id resolver. The same
    /// holds for schedules, stamps, tasks and task statuses.
    /// </summary>
    IReadOnlyList<RoutineReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedRoutineReminderRealmObjects() =>
        Realm.All<RoutineReminderRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<RoutineReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetAllRoutineReminderRealmObjects() =>
        Realm.All<RoutineReminderRealmObjectV1>().AsEnumerable().ToArray();

    IReadOnlyList<RoutineScheduleRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedRoutineScheduleRealmObjects() =>
        Realm.All<RoutineScheduleRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<RoutineScheduleRealmObjectV1> IInboundSyncRepositoryImpl.GetAllRoutineScheduleRealmObjects() =>
        Realm.All<RoutineScheduleRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Stamps are filtered by the same int-cast comparison, so a new state value counts as not
    /// synchronized unless it equals Synchronized.
    /// </summary>
    IReadOnlyList<RoutineStampRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedRoutineStampRealmObjects() =>
        Realm.All<RoutineStampRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<RoutineStampRealmObjectV1> IInboundSyncRepositoryImpl.GetAllRoutineStampRealmObjects() =>
        Realm.All<RoutineStampRealmObjectV1>().AsEnumerable().ToArray();

    IReadOnlyList<RoutineTaskRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedRoutineTaskRealmObjects() =>
        Realm.All<RoutineTaskRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<RoutineTaskRealmObjectV1> IInboundSyncRepositoryImpl.GetAllRoutineTaskRealmObjects() =>
        Realm.All<RoutineTaskRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Returns routine task statuses that are not yet synchronized. As elsewhere, the array is
    /// built before returning, so later changes to the table do not alter its length.
    /// </summary>
    IReadOnlyList<RoutineTaskStatusRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedRoutineTaskStatusRealmObjects() =>
        Realm.All<RoutineTaskStatusRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<RoutineTaskStatusRealmObjectV1> IInboundSyncRepositoryImpl.GetAllRoutineTaskStatusRealmObjects() =>
        Realm.All<RoutineTaskStatusRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Resolves schedules by looking up ServerScheduleId. For example, a schedule created locally
    /// but not yet accepted by the server gives null, while the default client id gives a default
    /// ScheduleId.
    /// </summary>
    ScheduleId? IInboundSyncRepositoryImpl.ResolveClientScheduleIdOrNull(ClientScheduleId id) =>
        id == default ? new ScheduleId() : Realm.Find<ScheduleRealmObjectV1>(ClientScheduleId.UnsafeGetValue(id))?.ServerScheduleId is long serverId ? new ScheduleId(serverId) : default(ScheduleId?);

    IReadOnlyList<ScheduleRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedScheduleRealmObjects() =>
        Realm.All<ScheduleRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<ScheduleRealmObjectV1> IInboundSyncRepositoryImpl.GetAllScheduleRealmObjects() =>
        Realm.All<ScheduleRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Schedule family labels use the filtered and unfiltered query pair, with no resolver of their
    /// own.
    /// </summary>
    IReadOnlyList<ScheduleFamilyLabelRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedScheduleFamilyLabelRealmObjects() =>
        Realm.All<ScheduleFamilyLabelRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<ScheduleFamilyLabelRealmObjectV1> IInboundSyncRepositoryImpl.GetAllScheduleFamilyLabelRealmObjects() =>
        Realm.All<ScheduleFamilyLabelRealmObjectV1>().AsEnumerable().ToArray();

    IReadOnlyList<ScheduleReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedScheduleReminderRealmObjects() =>
        Realm.All<ScheduleReminderRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<ScheduleReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetAllScheduleReminderRealmObjects() =>
        Realm.All<ScheduleReminderRealmObjectV1>().AsEnumerable().ToArray();

    IReadOnlyList<ScheduleStampRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedScheduleStampRealmObjects() =>
        Realm.All<ScheduleStampRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<ScheduleStampRealmObjectV1> IInboundSyncRepositoryImpl.GetAllScheduleStampRealmObjects() =>
        Realm.All<ScheduleStampRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// This is the last resolver in the class, for schedule templates. It reads
    /// ServerScheduleTemplateId and follows the same rules as the others.
    /// </summary>
    ScheduleTemplateId? IInboundSyncRepositoryImpl.ResolveClientScheduleTemplateIdOrNull(ClientScheduleTemplateId id) =>
        id == default ? new ScheduleTemplateId() : Realm.Find<ScheduleTemplateRealmObjectV1>(ClientScheduleTemplateId.UnsafeGetValue(id))?.ServerScheduleTemplateId is long serverId ? new ScheduleTemplateId(serverId) : default(ScheduleTemplateId?);

    IReadOnlyList<ScheduleTemplateRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedScheduleTemplateRealmObjects() =>
        Realm.All<ScheduleTemplateRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<ScheduleTemplateRealmObjectV1> IInboundSyncRepositoryImpl.GetAllScheduleTemplateRealmObjects() =>
        Realm.All<ScheduleTemplateRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Template labels, positions and reminders below each have only the two list queries.
    /// </summary>
    IReadOnlyList<ScheduleTemplateLabelRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedScheduleTemplateLabelRealmObjects() =>
        Realm.All<ScheduleTemplateLabelRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<ScheduleTemplateLabelRealmObjectV1> IInboundSyncRepositoryImpl.GetAllScheduleTemplateLabelRealmObjects() =>
        Realm.All<ScheduleTemplateLabelRealmObjectV1>().AsEnumerable().ToArray();

    IReadOnlyList<ScheduleTemplatePositionRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedScheduleTemplatePositionRealmObjects() =>
        Realm.All<ScheduleTemplatePositionRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    IReadOnlyList<ScheduleTemplatePositionRealmObjectV1> IInboundSyncRepositoryImpl.GetAllScheduleTemplatePositionRealmObjects() =>
        Realm.All<ScheduleTemplatePositionRealmObjectV1>().AsEnumerable().ToArray();

    /// <summary>
    /// Returns template reminders whose state is not Synchronized, materialized into an array like
    /// every other query here.
    /// </summary>
    IReadOnlyList<ScheduleTemplateReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedScheduleTemplateReminderRealmObjects() =>
        Realm.All<ScheduleTemplateReminderRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();

    /// <summary>
    /// Returns every template reminder row. An empty table gives an empty array.
    /// </summary>
    IReadOnlyList<ScheduleTemplateReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetAllScheduleTemplateReminderRealmObjects() =>
        Realm.All<ScheduleTemplateReminderRealmObjectV1>().AsEnumerable().ToArray();

  }
}
