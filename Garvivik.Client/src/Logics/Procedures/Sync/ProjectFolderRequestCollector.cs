/*
 * Turns stored ProjectFolderRealmObjectV1 records into ProjectFolderRequest sync providers. The
 * base collector does the collecting, and this subclass only supplies the factory, which hands
 * each record the shared inbound repository and the caller's sendAll flag.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class ProjectFolderRequestCollector : ProjectFolderRequestCollectorBase
    {
        public ProjectFolderRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Each provider shares this collector's repository; sendAll is passed through unchanged.
        /// </summary>
        protected override SyncRequestProvider<ProjectFolderRequest> CreateRequestProvider(ProjectFolderRealmObjectV1 data, bool sendAll)
        {
            return new ProjectFolderRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Forwards its arguments to its base and adds nothing.
        /// </summary>
        protected class ProjectFolderRequestProvider : ProjectFolderRequestProviderBase
        {
            public ProjectFolderRequestProvider([NotNull] ProjectFolderRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }
}
