/*
 * Concrete receptor for note folder responses. It adds nothing beyond its constructor, so the base
 * class does all the work.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Nito.AsyncEx.Synchronous;
using JetBrains.Annotations;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class NoteFolderResponseReceptor : NoteFolderResponseReceptorBase
    {
        /// <summary>
        /// Forwards its arguments to the base. [NotNull] marks the repository as required but does
        /// not check it.
        /// </summary>
        public NoteFolderResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }
    }
}
