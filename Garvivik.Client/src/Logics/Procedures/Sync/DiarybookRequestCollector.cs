/*
 * Turns stored DiarybookRealmObjectV1 records into DiarybookRequest sync providers. The base
 * collector drives collection, and this subclass only supplies the per-record factory that wires
 * in the shared repository and the sendAll flag.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class DiarybookRequestCollector : DiarybookRequestCollectorBase
    {
        public DiarybookRequestCollector([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Factory hook for the base class; the same repository goes to each provider.
        /// </summary>
        protected override SyncRequestProvider<DiarybookRequest> CreateRequestProvider(DiarybookRealmObjectV1 data, bool sendAll)
        {
            return new DiarybookRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Forwards its arguments to its base and adds nothing.
        /// </summary>
        protected class DiarybookRequestProvider : DiarybookRequestProviderBase
        {
            public DiarybookRequestProvider([NotNull] DiarybookRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, repository, sendAll)
            {
            }
        }
    }
}
