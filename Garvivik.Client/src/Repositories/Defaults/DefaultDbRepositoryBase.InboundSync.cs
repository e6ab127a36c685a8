/*
 * Turns client-side ids held in union types into server-side ids during inbound sync, using a
 * match key to decide which kind of id the union holds. Each method casts the union to one client
 * id kind and calls the matching single-kind resolver through the IInboundSyncRepositoryImpl
 * interface. It then wraps the resolved id with Select into a union of server ids. The resolvers
 * are called through an interface cast of this object, so the class has to keep implementing that
 * interface. Match keys outside the handled cases throw ArgumentOutOfRangeException, except in the
 * project method, which sends every key without the Child flag to the folder branch.
 */
using JetBrains.Annotations;
using Garvivik.Client.Data;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase
    {
        /// <summary>
        /// HasFlag tests only the Child bit, so a key that combines Child with other flags still
        /// resolves as a project. A key without Child, including zero, resolves as a folder.
        /// </summary>
        AnyOfObjectId<ProjectFolderId, ProjectId>? IInboundSyncRepositoryImpl.ResolveClientAnyOfObjectIdOrNull(
            AnyOfObjectId<ClientProjectFolderId, ClientProjectId> id,
            ProjectAttributes                                     matchKey)
        {
            // The Child flag (a project whose parent is a project) chooses which kind of id to
            // resolve; without it, the id is treated as a project folder id. Either result is
            // wrapped back into the shared union type.
            return matchKey.HasFlag(ProjectAttributes.Child)
                ? ((IInboundSyncRepositoryImpl)this).ResolveClientProjectIdOrNull(id.Cast(ClientObjectId.Project)).Select(x => new AnyOfObjectId<ProjectFolderId, ProjectId>(x))
                : ((IInboundSyncRepositoryImpl)this).ResolveClientProjectFolderIdOrNull(id.Cast(ClientObjectId.ProjectFolder)).Select(x => new AnyOfObjectId<ProjectFolderId, ProjectId>(x));
        }

        AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>? IInboundSyncRepositoryImpl.ResolveClientAnyOfObjectIdOrNull(
            AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> id,
            CalendarSetItemType                                                                                   matchKey)
        {
            // The item type chooses which kind of id to resolve. A read-only calendar id is
            // already the server's id and is passed on as it is.
            var self = (IInboundSyncRepositoryImpl)this;
            // Each case casts the union to exactly one client id kind, so the match key must
            // describe the kind the id was created with.
            switch (matchKey)
            {
                case CalendarSetItemType.CalendarLabel:
                    return self.ResolveClientCalendarLabelDefinitionIdOrNull(id.Cast(ClientObjectId.CalendarLabelDefinition)).Select(x => new AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>(x));
                case CalendarSetItemType.ExternalCalendar:
                    return self.ResolveClientExternalCalendarIdOrNull(id.Cast(ClientObjectId.ExternalCalendar)).Select(x => new AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>(x));
                case CalendarSetItemType.Project:
                    return self.ResolveClientProjectIdOrNull(id.Cast(ClientObjectId.Project)).Select(x => new AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>(x));
                case CalendarSetItemType.ReadOnlyCalendar:
                    // This branch makes no lookup and builds a non-null result directly, so
                    // read-only calendar ids never come back null here.
                    return new AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>(id.Cast(ObjectId.ReadOnlyCalendar));
                default:
                    // Item types without a case throw here instead of returning null, so a null
                    // result from this method comes only from one of the resolvers above.
                    throw new System.ArgumentOutOfRangeException(nameof(matchKey), matchKey, null);
            }
        }

        /// <summary>
        /// Same pattern as the calendar-set method, for the schedule family: each family type
        /// resolves to one server id kind.
        /// </summary>
        AnyOfObjectId<ScheduleId, RoutineId, AnomalyRoutineId>? IInboundSyncRepositoryImpl.ResolveClientAnyOfObjectIdOrNull(
            AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> id,
            ScheduleFamilyType                                                     matchKey)
        {
            var self = (IInboundSyncRepositoryImpl)this;
            // Each ScheduleFamilyType value maps to one resolver. Adding a new value without a
            // case here makes it throw at run time instead of resolving.
            switch (matchKey)
            {
                case ScheduleFamilyType.Normal:
                    return self.ResolveClientScheduleIdOrNull(id.Cast(ClientObjectId.Schedule)).Select(x => new AnyOfObjectId<ScheduleId, RoutineId, AnomalyRoutineId>(x));
                case ScheduleFamilyType.Routine:
                    return self.ResolveClientRoutineIdOrNull(id.Cast(ClientObjectId.Routine)).Select(x => new AnyOfObjectId<ScheduleId, RoutineId, AnomalyRoutineId>(x));
                case ScheduleFamilyType.Anomaly:
                    return self.ResolveClientAnomalyRoutineIdOrNull(id.Cast(ClientObjectId.AnomalyRoutine)).Select(x => new AnyOfObjectId<ScheduleId, RoutineId, AnomalyRoutineId>(x));
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(matchKey), matchKey, null);
            }
        }

        AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId>? IInboundSyncRepositoryImpl.ResolveClientAnyOfObjectIdOrNull(
            AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> id,
            TaskFamilyType                                                     matchKey)
        {
            // A subtask of a routine or of an anomaly routine is keyed by that routine's id.
            var self = (IInboundSyncRepositoryImpl)this;
            switch (matchKey)
            {
                case TaskFamilyType.Normal:
                    return self.ResolveClientTaskIdOrNull(id.Cast(ClientObjectId.Task)).Select(x => new AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId>(x));
                // Routine and RoutineSubtask fall through to one branch, so both resolve the id as
                // a routine id.
                case TaskFamilyType.Routine:
                case TaskFamilyType.RoutineSubtask:
                    return self.ResolveClientRoutineIdOrNull(id.Cast(ClientObjectId.Routine)).Select(x => new AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId>(x));
                // Likewise, Anomaly and AnomalySubtask both resolve the id as an anomaly routine
                // id.
                case TaskFamilyType.Anomaly:
                case TaskFamilyType.AnomalySubtask:
                    return self.ResolveClientAnomalyRoutineIdOrNull(id.Cast(ClientObjectId.AnomalyRoutine)).Select(x => new AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId>(x));
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(matchKey), matchKey, null);
            }
        }

        /// <summary>
        /// Same as the task-family method without its Normal case, so only routine and anomaly
        /// routine ids can come out.
        /// </summary>
        AnyOfObjectId<RoutineId, AnomalyRoutineId>? IInboundSyncRepositoryImpl.ResolveClientAnyOfObjectIdOrNull(
            AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> id,
            RoutineFamilyType                                      matchKey)
        {
            var self = (IInboundSyncRepositoryImpl)this;
            switch (matchKey)
            {
                // As in the task-family method, a subtask key resolves through its parent routine
                // kind, here and in the anomaly branch below.
                case RoutineFamilyType.Routine:
                case RoutineFamilyType.RoutineSubtask:
                    return self.ResolveClientRoutineIdOrNull(id.Cast(ClientObjectId.Routine)).Select(x => new AnyOfObjectId<RoutineId, AnomalyRoutineId>(x));
                case RoutineFamilyType.Anomaly:
                case RoutineFamilyType.AnomalySubtask:
                    return self.ResolveClientAnomalyRoutineIdOrNull(id.Cast(ClientObjectId.AnomalyRoutine)).Select(x => new AnyOfObjectId<RoutineId, AnomalyRoutineId>(x));
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(matchKey), matchKey, null);
            }
        }
    }
}
