/*
 * Collects outgoing requests for user routine family preference records. The overridden factory
 * supplies the base collector with a provider for a record, and the nested provider only forwards
 * to its base.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserRoutineFamilyPreferenceRequestCollector : UserRoutineFamilyPreferenceRequestCollectorBase
    {
        public UserRoutineFamilyPreferenceRequestCollector([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Passes the record, the collector's Repository and sendAll into a new provider. Nothing
        /// is filtered or changed on the way.
        /// </summary>
        protected override SyncRequestProvider<UserRoutineFamilyPreferenceRequest> CreateRequestProvider(
            UserRoutineFamilyPreferenceRealmObjectV1 data, bool sendAll)
        {
            return new UserRoutineFamilyPreferenceRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Declares just a constructor, so request building comes from the base class.
        /// </summary>
        protected class UserRoutineFamilyPreferenceRequestProvider
            : UserRoutineFamilyPreferenceRequestProviderBase
        {
            public UserRoutineFamilyPreferenceRequestProvider(
                [NotNull] UserRoutineFamilyPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, repository, sendAll)
            {
            }
        }
    }
}
