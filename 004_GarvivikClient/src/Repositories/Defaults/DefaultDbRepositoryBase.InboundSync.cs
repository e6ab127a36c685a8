using JetBrains.Annotations;
using Garvivik.Client.Data;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase
    {
        AnyOfObjectId<ProjectFolderId, ProjectId>? IInboundSyncRepositoryImpl.ResolveClientAnyOfObjectIdOrNull(
            AnyOfObjectId<ClientProjectFolderId, ClientProjectId> id,
            ProjectAttributes                                     matchKey)
        {
            // The Project flag chooses which kind of id to resolve; without it, the id is treated
            // as a project folder id. Either result is wrapped back into the shared union type.
            return matchKey.HasFlag(ProjectAttributes.Project)
                ? ((IInboundSyncRepositoryImpl)this).ResolveClientProjectIdOrNull(id.Cast(ClientObjectId.Project)).Select(x => new AnyOfObjectId<ProjectFolderId, ProjectId>(x))
                : ((IInboundSyncRepositoryImpl)this).ResolveClientProjectFolderIdOrNull(id.Cast(ClientObjectId.ProjectFolder)).Select(x => new AnyOfObjectId<ProjectFolderId, ProjectId>(x));
        }
    }
}
