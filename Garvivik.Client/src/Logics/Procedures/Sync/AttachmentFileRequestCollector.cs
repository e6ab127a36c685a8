/*
 * Turns stored AttachmentFileRealmObjectV1 records into AttachmentFileRequest sync providers.
 * Unlike the sibling collectors, it also narrows what the base collects: providers that report
 * DemandsNewServerId are dropped, so callers only see attachment files whose requests need no new
 * server id.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class AttachmentFileRequestCollector : AttachmentFileRequestCollectorBase
    {
        public AttachmentFileRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Runs the inherited collection first, then filters it. For example, if the base returns
        /// three providers and one has DemandsNewServerId set, the caller gets two. ToArray copies
        /// the result, so the filter runs once and callers get a fixed collection.
        /// </summary>
        public override IReadOnlyCollection<SyncRequestProvider<AttachmentFileRequest>> CollectRequestProviders(bool sendAll)
        {
            return base.CollectRequestProviders(sendAll).Where(x => !x.DemandsNewServerId).ToArray();
        }

        /// <summary>
        /// Each provider shares this collector's repository and receives sendAll as passed in.
        /// </summary>
        protected override SyncRequestProvider<AttachmentFileRequest> CreateRequestProvider(AttachmentFileRealmObjectV1 data, bool sendAll)
        {
            return new AttachmentFileRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Forwards its arguments to its base and adds no members.
        /// </summary>
        protected class AttachmentFileRequestProvider : AttachmentFileRequestProviderBase
        {
            public AttachmentFileRequestProvider([NotNull] AttachmentFileRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }
}
