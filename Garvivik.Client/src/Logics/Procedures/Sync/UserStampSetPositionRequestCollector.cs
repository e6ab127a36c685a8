/*
 * Collects outgoing requests for user stamp set position records. The base collector obtains a
 * provider through the overridden factory, and the nested provider class passes its arguments on
 * without further logic.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserStampSetPositionRequestCollector : UserStampSetPositionRequestCollectorBase
    {
        public UserStampSetPositionRequestCollector([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Creates the provider from the record with the collector's Repository. sendAll is
        /// forwarded so the provider base can act on it.
        /// </summary>
        protected override SyncRequestProvider<UserStampSetPositionRequest> CreateRequestProvider(
            UserStampSetPositionRealmObjectV1 data, bool sendAll)
        {
            return new UserStampSetPositionRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Declares only a constructor, so request construction is inherited.
        /// </summary>
        protected class UserStampSetPositionRequestProvider
            : UserStampSetPositionRequestProviderBase
        {
            public UserStampSetPositionRequestProvider(
                [NotNull] UserStampSetPositionRealmObjectV1 data, [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, repository, sendAll)
            {
            }
        }
    }
}
