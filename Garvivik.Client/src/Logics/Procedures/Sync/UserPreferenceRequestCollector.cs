/*
 * Collects outgoing requests for user preference records. The overridden factory hands the base
 * collector a provider built from a record, and the nested provider simply defers to its base.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserPreferenceRequestCollector : UserPreferenceRequestCollectorBase
    {
        public UserPreferenceRequestCollector([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Creates the provider from the record, the collector's Repository and sendAll, which
        /// passes through unchanged.
        /// </summary>
        protected override SyncRequestProvider<UserPreferenceRequest> CreateRequestProvider(
            UserPreferenceRealmObjectV1 data, bool sendAll)
        {
            return new UserPreferenceRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Only a constructor is declared, so all behaviour is inherited.
        /// </summary>
        protected class UserPreferenceRequestProvider
            : UserPreferenceRequestProviderBase
        {
            public UserPreferenceRequestProvider(
                [NotNull] UserPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, repository, sendAll)
            {
            }
        }
    }
}
