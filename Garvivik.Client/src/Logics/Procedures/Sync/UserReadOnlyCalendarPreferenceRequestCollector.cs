/*
 * Collects outgoing requests for user read-only calendar preference records. Through the
 * overridden factory, the base collector receives a provider wrapping a record, and the nested
 * provider adds no logic of its own.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserReadOnlyCalendarPreferenceRequestCollector : UserReadOnlyCalendarPreferenceRequestCollectorBase
    {
        public UserReadOnlyCalendarPreferenceRequestCollector([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Wraps the record with the collector's Repository. sendAll is handed on unchanged for the
        /// provider base to interpret.
        /// </summary>
        protected override SyncRequestProvider<UserReadOnlyCalendarPreferenceRequest> CreateRequestProvider(
            UserReadOnlyCalendarPreferenceRealmObjectV1 data, bool sendAll)
        {
            return new UserReadOnlyCalendarPreferenceRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Its constructor only forwards arguments, so the provider base builds the request.
        /// </summary>
        protected class UserReadOnlyCalendarPreferenceRequestProvider
            : UserReadOnlyCalendarPreferenceRequestProviderBase
        {
            public UserReadOnlyCalendarPreferenceRequestProvider(
                [NotNull] UserReadOnlyCalendarPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, repository, sendAll)
            {
            }
        }
    }
}
