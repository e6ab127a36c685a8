/*
 * Collects outgoing requests for user external schedule history records. The base collector gets a
 * provider per record through the overridden factory, which wraps the record in the nested
 * provider type.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserExternalScheduleHistoryRequestCollector : UserExternalScheduleHistoryRequestCollectorBase
    {
        public UserExternalScheduleHistoryRequestCollector([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Combines the record with the collector's Repository and the sendAll flag. The flag is
        /// forwarded as is.
        /// </summary>
        protected override SyncRequestProvider<UserExternalScheduleHistoryRequest> CreateRequestProvider(
            UserExternalScheduleHistoryRealmObjectV1 data, bool sendAll)
        {
            return new UserExternalScheduleHistoryRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Has only a forwarding constructor, so request content comes from the provider base
        /// class.
        /// </summary>
        protected class UserExternalScheduleHistoryRequestProvider
            : UserExternalScheduleHistoryRequestProviderBase
        {
            public UserExternalScheduleHistoryRequestProvider(
                [NotNull] UserExternalScheduleHistoryRealmObjectV1 data, [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, repository, sendAll)
            {
            }
        }
    }
}
