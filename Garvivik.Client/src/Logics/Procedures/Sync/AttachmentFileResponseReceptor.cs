/*
 * Concrete receptor for attachment file responses. With only a constructor declared, it relies
 * entirely on the inherited base behaviour.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Nito.AsyncEx.Synchronous;
using JetBrains.Annotations;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class AttachmentFileResponseReceptor : AttachmentFileResponseReceptorBase
    {
        /// <summary>
        /// The arguments are passed straight to the base class. [NotNull] is a static-analysis
        /// marker and checks nothing at run time.
        /// </summary>
        public AttachmentFileResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }
    }
}
