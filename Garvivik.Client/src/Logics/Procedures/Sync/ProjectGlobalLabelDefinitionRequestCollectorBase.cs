/*
 * Builds synchronization requests that send locally stored project-wide label definitions to the
 * server. The collector draws candidate records from the inbound sync repository, either every
 * record or only the unsynchronized ones, and a derived provider wraps each record. The provider
 * reports whether the record still needs a server ID, stores one through AssignServerId, and fills
 * a ProjectGlobalLabelDefinitionRequest from the record's fields. The nested completion handler is
 * given the record's client ID and its ClientUpdatedAt value, and maps the response's rejected IDs
 * and the record's server ID to this entity type.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class ProjectGlobalLabelDefinitionRequestCollectorBase :
        SyncRequestCollectorBase<ProjectGlobalLabelDefinitionRequest, ProjectGlobalLabelDefinitionRealmObjectV1>
    {
        protected ProjectGlobalLabelDefinitionRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// One of two candidate sources the base collector can draw from; the override below
        /// returns only the records the repository reports as not synchronized.
        /// </summary>
        protected override IReadOnlyCollection<ProjectGlobalLabelDefinitionRealmObjectV1> GetAll() =>
            Repository.GetAllProjectGlobalLabelDefinitionRealmObjects();

        protected override IReadOnlyCollection<ProjectGlobalLabelDefinitionRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedProjectGlobalLabelDefinitionRealmObjects();


        protected abstract class ProjectGlobalLabelDefinitionRequestProviderBase :
            SyncRequestProvider<ProjectGlobalLabelDefinitionRequest, ProjectGlobalLabelDefinitionRealmObjectV1,
                ProjectGlobalLabelDefinitionData>
        {
            protected ProjectGlobalLabelDefinitionRequestProviderBase(
                [NotNull] ProjectGlobalLabelDefinitionRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True while the record has no server-side ID. SetRequestProperties reads that ID with
            /// .Value, which throws InvalidOperationException when it is null, so an ID must be
            /// assigned before the request is filled.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerProjectGlobalLabelDefinitionId.HasValue;

            public override bool AssignServerId(long id)
            {
                // Since 'ProjectGlobalLabelDefinitionRequest.ProjectGlobalLabelDefinitionId' has just 'set' method,
                // we can't set back the assigned ID here.

                Data.ServerProjectGlobalLabelDefinitionId = id;
                // Always reports success; the ID is written only to the stored record, and the
                // request reads it from there when it is filled.
                return true;
            }

            protected override bool SetRequestProperties(ProjectGlobalLabelDefinitionRequest request,
                IDataChangeSet<ProjectGlobalLabelDefinitionData> changeSet)
            {
                request.ProjectGlobalLabelDefinitionId =
                    new ProjectGlobalLabelDefinitionId(Data.ServerProjectGlobalLabelDefinitionId.Value);

                // A field is copied only when SendAll is set or the change set names it. With
                // SendAll false and only Name edited, the request carries just the ID, Name and
                // ClientUpdatedAt, and every other property stays unassigned.
                if (SendAll || changeSet.HasChanged(nameof(ProjectGlobalLabelDefinitionData.Name)))
                {
                    request.Name = new RequestProperty<string>(Data.Name);
                }

                if (SendAll || changeSet.HasChanged(nameof(ProjectGlobalLabelDefinitionData.Color)))
                {
                    request.Color = new RequestProperty<Color>(RealmConvert.IntToColor(Data.Color));
                }

                if (SendAll || changeSet.HasChanged(nameof(ProjectGlobalLabelDefinitionData.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(ProjectGlobalLabelDefinitionData.ClientDeletedAt)))
                {
                    // A cleared deletion time is still sent, as a RequestProperty holding null, so
                    // a change back to not-deleted goes out as an explicit null rather than being
                    // left out.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt.HasValue
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : (JstClientDateTime?) null);
                }

                // This must be the last.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The handler receives the client-side ID and the ClientUpdatedAt value as they stand
            /// when the handler is created.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new ProjectGlobalLabelDefinitionRequestCompletionHandler(Data.ProjectGlobalLabelDefinitionId,
                    Data.ClientUpdatedAt);


            protected class ProjectGlobalLabelDefinitionRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<ProjectGlobalLabelDefinitionRealmObjectV1,
                    ProjectGlobalLabelDefinitionId>
            {
                public ProjectGlobalLabelDefinitionRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Picks this entity's ID set out of the response's rejected IDs; yields null when
                /// the whole set is null.
                /// </summary>
                protected override HashSet<ProjectGlobalLabelDefinitionId>
                    SelectRejectedIds(UserDataObjectIdSet? rejectedIds) =>
                    rejectedIds?.ProjectGlobalLabelDefinition;

                /// <summary>
                /// Converts the record's nullable raw server ID into the typed ID, yielding null
                /// for a record that has never been assigned one.
                /// </summary>
                protected override ProjectGlobalLabelDefinitionId?
                    SelectServerId(ProjectGlobalLabelDefinitionRealmObjectV1 data) =>
                    data.ServerProjectGlobalLabelDefinitionId.HasValue
                        ? new ProjectGlobalLabelDefinitionId(data.ServerProjectGlobalLabelDefinitionId.Value)
                        : (ProjectGlobalLabelDefinitionId?) null;
            }
        }
    }
}
