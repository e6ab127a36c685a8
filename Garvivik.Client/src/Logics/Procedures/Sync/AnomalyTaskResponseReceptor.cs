/*
 * Concrete receptor for anomaly task responses. Its constructor is its only member, so the base
 * class supplies all response handling.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Nito.AsyncEx.Synchronous;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class AnomalyTaskResponseReceptor : AnomalyTaskResponseReceptorBase
    {
        /// <summary>
        /// Both arguments are handed to the base constructor. [NotNull] documents that the
        /// repository is required but does not enforce it.
        /// </summary>
        public AnomalyTaskResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }
    }
}
