/*
 * Collects outgoing requests for user task family position records. The overridden factory is the
 * hook that gives the base collector a provider for a record, and the nested provider adds nothing
 * of its own.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserTaskFamilyPositionRequestCollector : UserTaskFamilyPositionRequestCollectorBase
    {
        public UserTaskFamilyPositionRequestCollector([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Wraps the record, the collector's Repository and sendAll in a new provider, with the
        /// flag passed unchanged.
        /// </summary>
        protected override SyncRequestProvider<UserTaskFamilyPositionRequest> CreateRequestProvider(
            UserTaskFamilyPositionRealmObjectV1 data, bool sendAll)
        {
            return new UserTaskFamilyPositionRequestProvider(data, Repository, sendAll);
        }

        /// <summary>
        /// Its only member is a forwarding constructor, so the base class builds the request.
        /// </summary>
        protected class UserTaskFamilyPositionRequestProvider
            : UserTaskFamilyPositionRequestProviderBase
        {
            public UserTaskFamilyPositionRequestProvider(
                [NotNull] UserTaskFamilyPositionRealmObjectV1 data, [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, repository, sendAll)
            {
            }
        }
    }
}
