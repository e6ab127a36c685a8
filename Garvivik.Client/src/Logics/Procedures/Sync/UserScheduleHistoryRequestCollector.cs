/*
 * Collects outgoing requests for user schedule history records. The base collector obtains a
 * provider per record through the overridden factory, and the nested provider type adds no
 * behaviour.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserScheduleHistoryRequestCollector : UserScheduleHistoryRequestCollectorBase
    {
        public UserScheduleHistoryRequestCollector([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Builds the provider from the record and the collector's Repository, forwarding sendAll
        /// unchanged.
        /// </summary>
        protected override SyncRequestProvider<UserScheduleHistoryRequest> CreateRequestProvider(
            UserScheduleHistoryRealmObjectV1 data, bool sendAll)
        {
            return new UserScheduleHistoryRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Has only a forwarding constructor, so its behaviour is inherited.
        /// </summary>
        protected class UserScheduleHistoryRequestProvider
            : UserScheduleHistoryRequestProviderBase
        {
            public UserScheduleHistoryRequestProvider(
                [NotNull] UserScheduleHistoryRealmObjectV1 data, [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, repository, sendAll)
            {
            }
        }
    }
}
