/*
 * Builds outbound sync requests for four kinds of locally stored objects: notebooks, note folders,
 * projects and project folders. Each collector base reads its candidate objects from an
 * IInboundSyncRepository, either all of them or only those the repository reports as not
 * synchronized. Each nested provider base turns one such object into a request. It reports whether
 * the object still lacks a server id and stores one when given. It then fills the request, copying
 * each field either when SendAll is set or when the change set marks that field changed. It also
 * builds a completion handler that captures the object's client id and its ClientUpdatedAt at the
 * moment the request is built.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    #region abstract, protected, private classes

    #region RequestCollectors

    /// <summary>
    /// Ties the generic collector to notebook objects; the overrides here only choose which stored
    /// notebooks are considered for requests.
    /// </summary>
    public abstract class NotebookRequestCollectorBase : SyncRequestCollectorBase<NotebookRequest, NotebookRealmObjectV1>
    {
        protected NotebookRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// GetAll covers every stored notebook, while GetNotSynchronized narrows that to the
        /// repository's unsynchronized ones; which one is used is decided by the base class.
        /// </summary>
        protected override IReadOnlyCollection<NotebookRealmObjectV1> GetAll() => Repository.GetAllNotebookRealmObjects();
        protected override IReadOnlyCollection<NotebookRealmObjectV1> GetNotSynchronized() => Repository.GetNotSynchronizedNotebookRealmObjects();

        /// <summary>
        /// Turns one notebook into a NotebookRequest; the request type and completion handler are
        /// fixed here, and concrete subclasses derive from this.
        /// </summary>
        protected abstract class NotebookRequestProviderBase : SyncRequestProvider<NotebookRequest, NotebookRealmObjectV1, NotebookData>
        {
            /// <summary>
            /// The parameter order differs from the base constructor, which takes sendAll before
            /// repository; keep the arguments matched when editing.
            /// </summary>
            protected NotebookRequestProviderBase([NotNull] NotebookRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// Stays true until AssignServerId stores an id, because it only checks whether
            /// ServerNotebookId is null.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerNotebookId.HasValue;
            /// <summary>
            /// Writes the id straight onto the stored object and reports success unconditionally,
            /// replacing any id that was already there.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                Data.ServerNotebookId = id;
                return true;
            }

            protected override bool SetRequestProperties(NotebookRequest request, IDataChangeSet<NotebookData> changeSet)
            {
                // The notebook must already have a server id here; calling Value on an empty
                // nullable throws InvalidOperationException, so AssignServerId has to run first
                // for new notebooks.
                request.NotebookId = new NotebookId(Data.ServerNotebookId.Value);

                // With SendAll every guarded field is sent. Otherwise only fields the change set
                // names are set, and unchanged fields stay unset on the request.
                if (SendAll || changeSet.HasChanged(nameof(Data.NoteFolderId)))
                {
                    // The stored folder reference is a client-side id, and the request needs the
                    // server-side NoteFolderId, so the repository maps it. A null result means the
                    // mapping failed.
                    var clientId = Repository.ResolveClientNoteFolderIdOrNull(new ClientNoteFolderId(Data.NoteFolderId));
                    if (!clientId.HasValue)
                    {
                        // Reports the failure and returns false before the remaining fields are
                        // filled; no other request field is set before this point except
                        // NotebookId.
                        OnFailedToCreateRequest($"ID resolving failed: {nameof(ClientNoteFolderId)}");
                        return false;
                    }
                    request.NoteFolderId = new RequestProperty<NoteFolderId>(clientId.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.Name)))
                    request.Name = new RequestProperty<string>(Data.Name);

                if (SendAll || changeSet.HasChanged(nameof(Data.Attributes)))
                    request.Attributes = new RequestProperty<NotebookAttributes>((NotebookAttributes)Data.Attributes);

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);

                // ClientUpdatedAt is assigned on every request, whether or not it changed, and as
                // a plain value rather than a RequestProperty.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                return true;
            }

            /// <summary>
            /// Passes the local NotebookId and the ClientUpdatedAt read now. Later edits to the
            /// object after this call do not change the values the handler was given.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() => new NotebookRequestCompletionHandler(Data.NotebookId, Data.ClientUpdatedAt);

            protected class NotebookRequestCompletionHandler : SyncRequestCompletionHandlerBase<NotebookRealmObjectV1, NotebookId>
            {
                public NotebookRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Picks the notebook subset from the server's rejected-id set; the
                /// null-conditional yields null when no set was returned.
                /// </summary>
                protected override HashSet<NotebookId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.Notebook;

                /// <summary>
                /// Wraps the stored server id in a NotebookId, or gives null when the object has
                /// none yet.
                /// </summary>
                protected override NotebookId? SelectServerId(NotebookRealmObjectV1 data) => data.ServerNotebookId.HasValue ? new NotebookId(data.ServerNotebookId.Value) : default(NotebookId?);
            }
        }
    }

    /// <summary>
    /// Ties the generic collector to note folder objects, choosing which stored folders become
    /// request candidates.
    /// </summary>
    public abstract class NoteFolderRequestCollectorBase : SyncRequestCollectorBase<NoteFolderRequest, NoteFolderRealmObjectV1>
    {
        protected NoteFolderRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<NoteFolderRealmObjectV1> GetAll() => Repository.GetAllNoteFolderRealmObjects();
        protected override IReadOnlyCollection<NoteFolderRealmObjectV1> GetNotSynchronized() => Repository.GetNotSynchronizedNoteFolderRealmObjects();

        /// <summary>
        /// Builds NoteFolderRequest objects. Unlike notebooks, it has no referenced ids to resolve,
        /// so SetRequestProperties always returns true.
        /// </summary>
        protected abstract class NoteFolderRequestProviderBase : SyncRequestProvider<NoteFolderRequest, NoteFolderRealmObjectV1, NoteFolderData>
        {
            protected NoteFolderRequestProviderBase([NotNull] NoteFolderRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True while ServerNoteFolderId is null; AssignServerId clears that condition.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerNoteFolderId.HasValue;
            public override bool AssignServerId(long id)
            {
                // Overwrites any existing server id and always reports success.
                Data.ServerNoteFolderId = id;
                return true;
            }

            protected override bool SetRequestProperties(NoteFolderRequest request, IDataChangeSet<NoteFolderData> changeSet)
            {
                // Requires a server id; Value throws InvalidOperationException if none was
                // assigned.
                request.NoteFolderId = new NoteFolderId(Data.ServerNoteFolderId.Value);

                if (SendAll || changeSet.HasChanged(nameof(Data.Name)))
                    request.Name = new RequestProperty<string>(Data.Name);

                if (SendAll || changeSet.HasChanged(nameof(Data.Attributes)))
                    request.Attributes = new RequestProperty<NoteFolderAttributes>((NoteFolderAttributes)Data.Attributes);

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));

                // A null deletion time is sent as an explicit null property when the field counts
                // as changed.
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);

                // Sent on every request regardless of the change set.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                return true;
            }

            /// <summary>
            /// Captures the local NoteFolderId and the current ClientUpdatedAt for the completion
            /// step.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() => new NoteFolderRequestCompletionHandler(Data.NoteFolderId, Data.ClientUpdatedAt);

            protected class NoteFolderRequestCompletionHandler : SyncRequestCompletionHandlerBase<NoteFolderRealmObjectV1, NoteFolderId>
            {
                public NoteFolderRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Chooses the note folder ids from the rejected set, or null when the set itself
                /// is null.
                /// </summary>
                protected override HashSet<NoteFolderId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.NoteFolder;

                /// <summary>
                /// Converts the stored server id to NoteFolderId, or null when it is unassigned.
                /// </summary>
                protected override NoteFolderId? SelectServerId(NoteFolderRealmObjectV1 data) => data.ServerNoteFolderId.HasValue ? new NoteFolderId(data.ServerNoteFolderId.Value) : default(NoteFolderId?);
            }
        }
    }

    /// <summary>
    /// Ties the generic collector to project objects, selecting which stored projects become
    /// request candidates.
    /// </summary>
    public abstract class ProjectRequestCollectorBase : SyncRequestCollectorBase<ProjectRequest, ProjectRealmObjectV1>
    {
        protected ProjectRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<ProjectRealmObjectV1> GetAll() => Repository.GetAllProjectRealmObjects();
        protected override IReadOnlyCollection<ProjectRealmObjectV1> GetNotSynchronized() => Repository.GetNotSynchronizedProjectRealmObjects();

        /// <summary>
        /// Builds ProjectRequest objects. Two referenced ids must be resolved, so this is the
        /// provider that most often returns false.
        /// </summary>
        protected abstract class ProjectRequestProviderBase : SyncRequestProvider<ProjectRequest, ProjectRealmObjectV1, ProjectData>
        {
            protected ProjectRequestProviderBase([NotNull] ProjectRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True while ServerProjectId is null.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerProjectId.HasValue;
            public override bool AssignServerId(long id)
            {
                // Stores the id unconditionally and always returns true.
                Data.ServerProjectId = id;
                return true;
            }

            protected override bool SetRequestProperties(ProjectRequest request, IDataChangeSet<ProjectData> changeSet)
            {
                // Needs an assigned server id; an empty ServerProjectId makes Value throw
                // InvalidOperationException.
                request.ProjectId = new ProjectId(Data.ServerProjectId.Value);

                #region ProjectFolderId

                if (SendAll || changeSet.HasChanged(nameof(Data.ProjectFolderId)))
                {
                    // The parent reference may name either a project folder or a project, so it
                    // goes through the AnyOfObjectId resolver together with the project's
                    // attributes. The repository is cast to IInboundSyncRepositoryImpl, and that
                    // cast throws InvalidCastException for any other implementation.
                    var id = ((IInboundSyncRepositoryImpl)Repository).ResolveClientAnyOfObjectIdOrNull(new AnyOfObjectId<ClientProjectFolderId, ClientProjectId>(Data.ProjectFolderId), (ProjectAttributes)Data.Attributes);
                    if (!id.HasValue)
                    {
                        // The message text is a fixed string because the generic type name cannot
                        // be written with nameof here. Returning false stops before RootProjectId
                        // and later fields are set.
                        OnFailedToCreateRequest("ID resolving failed: AnyOfObjectId<ClientProjectFolderId, ClientProjectId>");
                        return false;
                    }
                    request.ProjectFolderId = new RequestProperty<AnyOfObjectId<ProjectFolderId, ProjectId>>(id.Value);
                }

                #endregion

                #region RootProjectId

                if (SendAll || changeSet.HasChanged(nameof(Data.RootProjectId)))
                {
                    // RootProjectId is stored as a client project id and is mapped to the server
                    // ProjectId. It is checked only after the parent id has resolved.
                    var id = Repository.ResolveClientProjectIdOrNull(new ClientProjectId(Data.RootProjectId));
                    if (!id.HasValue)
                    {
                        // A failure here leaves ProjectId and any resolved ProjectFolderId already
                        // set on the request object, but the method still reports failure.
                        OnFailedToCreateRequest($"ID resolving failed: {nameof(ClientProjectId)}");
                        return false;
                    }
                    request.RootProjectId = new RequestProperty<ProjectId>(id.Value);
                }

                #endregion

                #region Name

                if (SendAll || changeSet.HasChanged(nameof(Data.Name)))
                    request.Name = new RequestProperty<string>(Data.Name);

                #endregion

                #region DefaultColor

                if (SendAll || changeSet.HasChanged(nameof(Data.DefaultColor)))
                    request.DefaultColor = new RequestProperty<Shared.Media.Color>(RealmConvert.IntToColor(Data.DefaultColor));

                #endregion

                #region Attributes

                if (SendAll || changeSet.HasChanged(nameof(Data.Attributes)))
                    request.Attributes = new RequestProperty<ProjectAttributes>((ProjectAttributes)Data.Attributes);

                #endregion

                #region FinishedAt

                if (SendAll || changeSet.HasChanged(nameof(Data.FinishedAt)))
                    request.FinishedAt = new RequestProperty<JstClientDateTime?>(Data.FinishedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.FinishedAt.Value) : (JstClientDateTime?)null);

                #endregion

                #region ClientCreatedAt

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));

                #endregion

                #region ClientDeletedAt

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);

                #endregion

                #region ClientUpdatedAt

                // This is the only field set on every project request apart from ProjectId.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                #endregion

                return true;
            }

            /// <summary>
            /// Records the local ProjectId and the ClientUpdatedAt at request-build time for the
            /// completion step.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() => new ProjectRequestCompletionHandler(Data.ProjectId, Data.ClientUpdatedAt);

            protected class ProjectRequestCompletionHandler : SyncRequestCompletionHandlerBase<ProjectRealmObjectV1, ProjectId>
            {
                public ProjectRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Chooses the project ids from the rejected set; a null set yields null.
                /// </summary>
                protected override HashSet<ProjectId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.Project;

                /// <summary>
                /// Gives the server ProjectId, or null when none has been assigned.
                /// </summary>
                protected override ProjectId? SelectServerId(ProjectRealmObjectV1 data) => data.ServerProjectId.HasValue ? new ProjectId(data.ServerProjectId.Value) : default(ProjectId?);
            }
        }
    }

    /// <summary>
    /// Ties the generic collector to project folder objects, selecting which stored ones become
    /// request candidates.
    /// </summary>
    public abstract class ProjectFolderRequestCollectorBase : SyncRequestCollectorBase<ProjectFolderRequest, ProjectFolderRealmObjectV1>
    {
        protected ProjectFolderRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<ProjectFolderRealmObjectV1> GetAll() => Repository.GetAllProjectFolderRealmObjects();
        protected override IReadOnlyCollection<ProjectFolderRealmObjectV1> GetNotSynchronized() => Repository.GetNotSynchronizedProjectFolderRealmObjects();

        /// <summary>
        /// Builds ProjectFolderRequest objects. It has no references to resolve, so filling the
        /// request cannot fail through ID resolution.
        /// </summary>
        protected abstract class ProjectFolderRequestProviderBase : SyncRequestProvider<ProjectFolderRequest, ProjectFolderRealmObjectV1, ProjectFolderData>
        {
            protected ProjectFolderRequestProviderBase([NotNull] ProjectFolderRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True while ServerProjectFolderId is null.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerProjectFolderId.HasValue;
            public override bool AssignServerId(long id)
            {
                // Replaces any stored server id and always reports success.
                Data.ServerProjectFolderId = id;
                return true;
            }

            protected override bool SetRequestProperties(ProjectFolderRequest request, IDataChangeSet<ProjectFolderData> changeSet)
            {
                // Reading Value throws InvalidOperationException unless a server id was assigned
                // first.
                request.ProjectFolderId = new ProjectFolderId(Data.ServerProjectFolderId.Value);

                if (SendAll || changeSet.HasChanged(nameof(Data.Name)))
                    request.Name = new RequestProperty<string>(Data.Name);

                if (SendAll || changeSet.HasChanged(nameof(Data.Attributes)))
                    request.Attributes = new RequestProperty<ProjectFolderAttributes>((ProjectFolderAttributes)Data.Attributes);

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));

                // A null deletion time becomes an explicit null property when this field is sent.
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);

                // Sent on every request, independent of SendAll and of the change set.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                return true;
            }

            /// <summary>
            /// Passes the local ProjectFolderId and the ClientUpdatedAt read when the request is
            /// built.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() => new ProjectFolderRequestCompletionHandler(Data.ProjectFolderId, Data.ClientUpdatedAt);

            protected class ProjectFolderRequestCompletionHandler : SyncRequestCompletionHandlerBase<ProjectFolderRealmObjectV1, ProjectFolderId>
            {
                public ProjectFolderRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Chooses the project folder ids from the rejected set, or null when the set is
                /// missing.
                /// </summary>
                protected override HashSet<ProjectFolderId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.ProjectFolder;

                /// <summary>
                /// Returns the server ProjectFolderId, or null before one is assigned.
                /// </summary>
                protected override ProjectFolderId? SelectServerId(ProjectFolderRealmObjectV1 data) => data.ServerProjectFolderId.HasValue ? new ProjectFolderId(data.ServerProjectFolderId.Value) : default(ProjectFolderId?);
            }
        }
    }

    #endregion

    #endregion
}
