/*
 * Collects outgoing requests for user stamp history records. The overridden factory gives the base
 * collector a provider wrapping a record, and the nested provider defers everything to its base.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserStampHistoryRequestCollector : UserStampHistoryRequestCollectorBase
    {
        public UserStampHistoryRequestCollector([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// The record, the collector's Repository and the sendAll flag go into a new provider
        /// unchanged.
        /// </summary>
        protected override SyncRequestProvider<UserStampHistoryRequest> CreateRequestProvider(
            UserStampHistoryRealmObjectV1 data, bool sendAll)
        {
            return new UserStampHistoryRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Contains only a constructor, so the provider base class does all the work.
        /// </summary>
        protected class UserStampHistoryRequestProvider
            : UserStampHistoryRequestProviderBase
        {
            public UserStampHistoryRequestProvider(
                [NotNull] UserStampHistoryRealmObjectV1 data, [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, repository, sendAll)
            {
            }
        }
    }
}
