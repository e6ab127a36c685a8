/*
 * Builds TaskRequest messages from locally stored task objects for inbound sync. The collector
 * reads either all tasks or only the unsynchronized ones from the repository. A provider wraps one
 * task and copies changed fields onto the request. Several fields refer to other local objects,
 * namely the project, the attachment file set, the parent task and the root task. Their client ids
 * are translated into server ids through the repository, and any failed lookup aborts the request.
 * The server task id has to be assigned before the properties are set, since they read it without
 * a null check.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared.Requests.Synchronization;
using TaskStatus = Garvivik.Shared.TaskStatus;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class TaskRequestCollectorBase : SyncRequestCollectorBase<TaskRequest, TaskRealmObjectV1>
    {
        protected TaskRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<TaskRealmObjectV1> GetAll()
        {
            // Returns every task the repository holds; GetNotSynchronized narrows this to the
            // repository's unsynchronized tasks.
            return Repository.GetAllTaskRealmObjects();
        }

        protected override IReadOnlyCollection<TaskRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedTaskRealmObjects();
        }

        protected abstract class TaskRequestProviderBase : SyncRequestProvider<TaskRequest, TaskRealmObjectV1, TaskData>
        {
            protected TaskRequestProviderBase([NotNull] TaskRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True exactly while ServerTaskId is null; it turns false once AssignServerId stores
            /// an id.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerTaskId.HasValue;

            public override bool AssignServerId(long id)
            {
                // Stores the id on the task object and always returns true.
                Data.ServerTaskId = id;
                return true;
            }

            /// <summary>
            /// A field is included when SendAll is set or the change set holds its property name,
            /// for example "Title" for nameof(Data.Title). Id fields are translated through the
            /// repository first. The first failed translation reports an error and returns false,
            /// and fields set before it stay on the request.
            /// </summary>
            protected override bool SetRequestProperties(TaskRequest request, IDataChangeSet<TaskData> changeSet)
            {
                // Throws InvalidOperationException when ServerTaskId is still null.
                request.TaskId = new TaskId(Data.ServerTaskId.Value);
                if (SendAll || changeSet.HasChanged(nameof(Data.ProjectId)))
                {
                    // The project id is required. A null result means the local project has no
                    // server counterpart yet, so the request cannot be built.
                    var projectId = Repository.ResolveClientProjectIdOrNull(new ClientProjectId(Data.ProjectId));
                    if (projectId == null)
                    {
                        OnFailedToCreateRequest("ID resolving failed: ClientProjectId");
                        return false;
                    }
                    request.ProjectId = new RequestProperty<ProjectId>(projectId.Value);
                }
                // The creator id is wrapped directly, with no repository lookup.
                if (SendAll || changeSet.HasChanged(nameof(Data.CreatorUserId))) request.CreatorUserId = new RequestProperty<UserId>(new UserId(Data.CreatorUserId));
                if (SendAll || changeSet.HasChanged(nameof(Data.Title))) request.Title = new RequestProperty<string>(Data.Title);
                // Optional start and end times keep null as null; only present values are
                // converted.
                if (SendAll || changeSet.HasChanged(nameof(Data.StartsAt))) request.StartsAt = new RequestProperty<UserDateTime?>(Data.StartsAt?.DateTimeOffsetToUserDateTime());
                if (SendAll || changeSet.HasChanged(nameof(Data.EndsAt))) request.EndsAt = new RequestProperty<UserDateTime?>(Data.EndsAt?.DateTimeOffsetToUserDateTime());
                if (SendAll || changeSet.HasChanged(nameof(Data.IsAllDay))) request.IsAllDay = new RequestProperty<bool>(Data.IsAllDay);
                if (SendAll || changeSet.HasChanged(nameof(Data.TimeZone))) request.TimeZone = new RequestProperty<int?>(Data.TimeZone);
                // Status and Attributes are stored as raw values and cast to the shared enum
                // types.
                if (SendAll || changeSet.HasChanged(nameof(Data.Status))) request.Status = new RequestProperty<TaskStatus>((TaskStatus)Data.Status);
                if (SendAll || changeSet.HasChanged(nameof(Data.StatusChangedAt))) request.StatusChangedAt = new RequestProperty<JstClientDateTime?>(Data.StatusChangedAt?.DateTimeOffsetToJstClientDateTime());
                if (SendAll || changeSet.HasChanged(nameof(Data.Attributes))) request.Attributes = new RequestProperty<TaskAttributes>((Shared.TaskAttributes)Data.Attributes);
                // A null color stays null; a present integer is converted into a color.
                if (SendAll || changeSet.HasChanged(nameof(Data.CalendarColor))) request.CalendarColor = new RequestProperty<Shared.Media.Color?>(Data.CalendarColor?.IntToColor());
                if (SendAll || changeSet.HasChanged(nameof(Data.Comment))) request.Comment = new RequestProperty<string>(Data.Comment);
                if (SendAll || changeSet.HasChanged(nameof(Data.Location))) request.Location = new RequestProperty<string>(Data.Location);
                if (SendAll || changeSet.HasChanged(nameof(Data.AttachmentFileSetId)))
                {
                    // The attachment set is optional. Only a present local id is looked up, and
                    // only a failed lookup of that id aborts the request.
                    if (Data.AttachmentFileSetId.HasValue)
                    {
                        var attachmentFileSetId = Repository.ResolveClientAttachmentFileSetIdOrNull(new ClientAttachmentFileSetId(Data.AttachmentFileSetId.Value));
                        if (attachmentFileSetId == null)
                        {
                            OnFailedToCreateRequest("ID resolving failed: ClientAttachmentFileSetId");
                            return false;
                        }
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(attachmentFileSetId.Value);
                    }
                    else
                    {
                        // Having no attachment set is sent as an explicit null, not left out.
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(null);
                    }
                }
                if (SendAll || changeSet.HasChanged(nameof(Data.HierarchicalLevel))) request.HierarchicalLevel = new RequestProperty<int>(Data.HierarchicalLevel);
                if (SendAll || changeSet.HasChanged(nameof(Data.ParentTaskId)))
                {
                    // Resolves the parent only when one is set. A task without a parent gets null
                    // here, and that is not treated as a failure.
                    var parentTaskId = Data.ParentTaskId.HasValue
                        ? Repository.ResolveClientTaskIdOrNull(new ClientTaskId(Data.ParentTaskId.Value))
                        : null;
                    // A failure means a parent id was set but could not be resolved. For example,
                    // a parent id of 5 with no server counterpart aborts the request, while no
                    // parent at all passes.
                    if (Data.ParentTaskId != null && parentTaskId == null)
                    {
                        OnFailedToCreateRequest("ID resolving failed: ClientTaskId");
                        return false;
                    }
                    // Sends either the resolved parent id or an explicit null for a task with no
                    // parent.
                    request.ParentTaskId = new RequestProperty<TaskId?>(parentTaskId);
                }
                if (SendAll || changeSet.HasChanged(nameof(Data.RootTaskId)))
                {
                    // The root task id is not nullable, so it is always looked up and must
                    // resolve.
                    var rootTaskId = Repository.ResolveClientTaskIdOrNull(new ClientTaskId(Data.RootTaskId));
                    if (rootTaskId == null)
                    {
                        OnFailedToCreateRequest("ID resolving failed: ClientTaskId");
                        return false;
                    }
                    request.RootTaskId = new RequestProperty<TaskId>(rootTaskId.Value);
                }
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt))) request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt))) request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt?.DateTimeOffsetToJstClientDateTime());

                // The update time is written on every request, changed or not.
                request.ClientUpdatedAt = Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();

                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // Uses the task's client id and its ClientUpdatedAt as they are at this moment.
                return new TaskRequestCompletionHandler(Data.TaskId, Data.ClientUpdatedAt);
            }

            protected class TaskRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<TaskRealmObjectV1, TaskId>
            {
                public TaskRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<TaskId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Picks the task id set from the rejected ids; null input gives null.
                    return rejectedIds?.Task;
                }

                protected override TaskId? SelectServerId(TaskRealmObjectV1 data)
                {
                    // Null stays null; otherwise the stored long becomes a TaskId.
                    return data.ServerTaskId == null ? (TaskId?)null : new TaskId(data.ServerTaskId.Value);
                }
            }
        }
    }
}
