/*
 * Collects outgoing requests for user default schedule reminder preference records. The overridden
 * factory is how the base collector obtains a request provider for a given record, and the nested
 * provider type adds nothing beyond its base.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserDefaultScheduleReminderPreferenceRequestCollector : UserDefaultScheduleReminderPreferenceRequestCollectorBase
    {
        public UserDefaultScheduleReminderPreferenceRequestCollector([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Builds a provider from the record, the collector's Repository and sendAll. sendAll is
        /// passed through untouched, so its meaning is decided in the provider base.
        /// </summary>
        protected override SyncRequestProvider<UserDefaultScheduleReminderPreferenceRequest> CreateRequestProvider(
            UserDefaultScheduleReminderPreferenceRealmObjectV1 data, bool sendAll)
        {
            return new UserDefaultScheduleReminderPreferenceRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Declares only a constructor, so request building is entirely the provider base class's.
        /// </summary>
        protected class UserDefaultScheduleReminderPreferenceRequestProvider
            : UserDefaultScheduleReminderPreferenceRequestProviderBase
        {
            public UserDefaultScheduleReminderPreferenceRequestProvider(
                [NotNull] UserDefaultScheduleReminderPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, repository, sendAll)
            {
            }
        }
    }
}
