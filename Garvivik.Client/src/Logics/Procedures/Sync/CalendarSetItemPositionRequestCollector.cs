/*
 * Turns stored CalendarSetItemPositionRealmObjectV1 records into CalendarSetItemPositionRequest
 * sync providers. The base collector does the collecting, and this subclass only supplies the
 * factory, which hands each record the shared inbound repository and the caller's sendAll flag.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class CalendarSetItemPositionRequestCollector : CalendarSetItemPositionRequestCollectorBase
    {
        public CalendarSetItemPositionRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Each provider shares the repository given to this collector's constructor; sendAll is
        /// forwarded as is.
        /// </summary>
        protected override SyncRequestProvider<CalendarSetItemPositionRequest> CreateRequestProvider(CalendarSetItemPositionRealmObjectV1 data, bool sendAll)
        {
            return new CalendarSetItemPositionRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Forwards its arguments to its base and adds no behaviour.
        /// </summary>
        protected class CalendarSetItemPositionRequestProvider : CalendarSetItemPositionRequestProviderBase
        {
            public CalendarSetItemPositionRequestProvider([NotNull] CalendarSetItemPositionRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }
}
