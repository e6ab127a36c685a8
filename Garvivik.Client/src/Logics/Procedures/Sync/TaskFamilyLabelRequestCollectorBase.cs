/*
 * Builds TaskFamilyLabelRequest messages from locally stored task family label objects for inbound
 * sync. The collector takes either all labels or only the unsynchronized ones from the repository.
 * A provider wraps one label and copies its changed fields onto the request. Two fields hold
 * client-side ids that must be translated into server ids through the repository before they can
 * be sent, and a failed lookup stops the request. The completion handler is built from the label's
 * client id and its update time.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared.Requests.Synchronization;
using TaskStatus = Garvivik.Shared.TaskStatus;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class TaskFamilyLabelRequestCollectorBase : SyncRequestCollectorBase<TaskFamilyLabelRequest, TaskFamilyLabelRealmObjectV1>
    {
        protected TaskFamilyLabelRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<TaskFamilyLabelRealmObjectV1> GetAll()
        {
            return Repository.GetAllTaskFamilyLabelRealmObjects();
        }

        protected override IReadOnlyCollection<TaskFamilyLabelRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedTaskFamilyLabelRealmObjects();
        }

        protected abstract class TaskFamilyLabelRequestProviderBase : SyncRequestProvider<TaskFamilyLabelRequest, TaskFamilyLabelRealmObjectV1, TaskFamilyLabelData>
        {
            protected TaskFamilyLabelRequestProviderBase(
                [NotNull] TaskFamilyLabelRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True exactly while ServerTaskFamilyLabelId is null; AssignServerId clears this
            /// condition.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerTaskFamilyLabelId.HasValue;

            public override bool AssignServerId(long id)
            {
                // The new id is stored on the label object, and the method always returns true.
                Data.ServerTaskFamilyLabelId = id;
                return true;
            }

            /// <summary>
            /// Each field is sent when SendAll is set or its property name is in the change set.
            /// The two id fields are the exception to a plain copy: each goes through a repository
            /// lookup. If a lookup fails, the method reports the failure and returns false. Fields
            /// assigned before that point remain on the request object.
            /// </summary>
            protected override bool SetRequestProperties(TaskFamilyLabelRequest request, IDataChangeSet<TaskFamilyLabelData> changeSet)
            {
                // Throws InvalidOperationException if no server id has been assigned.
                request.TaskFamilyLabelId = new TaskFamilyLabelId(Data.ServerTaskFamilyLabelId.Value);
                // The stored value is cast to the shared enum type.
                if (SendAll || changeSet.HasChanged(nameof(Data.TaskFamilyType))) request.TaskFamilyType = new RequestProperty<TaskFamilyType>((TaskFamilyType)Data.TaskFamilyType);
                if (SendAll || changeSet.HasChanged(nameof(Data.TaskFamilyId)))
                {
                    // The stored id could point to a task, a routine or an anomaly routine. The
                    // current TaskFamilyType is passed to the lookup as well. It is read from Data
                    // even when only TaskFamilyId changed.
                    var taskFamilyId = Repository.ResolveClientAnyOfObjectIdOrNull(new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(Data.TaskFamilyId), (TaskFamilyType)Data.TaskFamilyType);
                    if (taskFamilyId == null)
                    {
                        // The message names the id type that could not be translated. Returning
                        // false here means no later field is set.
                        OnFailedToCreateRequest("ID resolving failed: AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>");
                        return false;
                    }
                    request.TaskFamilyId = new RequestProperty<AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId>>(taskFamilyId.Value);
                }
                if (SendAll || changeSet.HasChanged(nameof(Data.LabelType))) request.LabelType = new RequestProperty<ProjectLabelType>((ProjectLabelType)Data.LabelType);
                if (SendAll || changeSet.HasChanged(nameof(Data.ProjectLabelDefinitionId)))
                {
                    // Translates the local label definition id into its server-side form; null
                    // means no server-side counterpart was found.
                    var projectGlobalLabelDefinitionId = Repository.ResolveClientProjectGlobalLabelDefinitionIdOrNull(new ClientProjectGlobalLabelDefinitionId(Data.ProjectLabelDefinitionId));
                    if (projectGlobalLabelDefinitionId == null)
                    {
                        OnFailedToCreateRequest("ID resolving failed: ClientProjectGlobalLabelDefinitionId");
                        return false;
                    }
                    request.ProjectLabelDefinitionId = new RequestProperty<ProjectGlobalLabelDefinitionId>(projectGlobalLabelDefinitionId.Value);
                }
                if (SendAll || changeSet.HasChanged(nameof(Data.IsActive))) request.IsActive = new RequestProperty<bool>(Data.IsActive);
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt))) request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt))) request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt?.DateTimeOffsetToJstClientDateTime());

                // The update time is written unconditionally on every request.
                request.ClientUpdatedAt = Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();

                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // Takes the client id and ClientUpdatedAt as they are when the handler is created.
                return new TaskFamilyLabelRequestCompletionHandler(Data.TaskFamilyLabelId, Data.ClientUpdatedAt);
            }

            protected class TaskFamilyLabelRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<TaskFamilyLabelRealmObjectV1, TaskFamilyLabelId>
            {
                public TaskFamilyLabelRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<TaskFamilyLabelId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Selects the task family label ids from the rejected set; a null argument
                    // yields null.
                    return rejectedIds?.TaskFamilyLabel;
                }

                protected override TaskFamilyLabelId? SelectServerId(TaskFamilyLabelRealmObjectV1 data)
                {
                    // Null server id stays null; otherwise the long is wrapped as a
                    // TaskFamilyLabelId.
                    return data.ServerTaskFamilyLabelId == null ? (TaskFamilyLabelId?)null : new TaskFamilyLabelId(data.ServerTaskFamilyLabelId.Value);
                }
            }
        }
    }
}
