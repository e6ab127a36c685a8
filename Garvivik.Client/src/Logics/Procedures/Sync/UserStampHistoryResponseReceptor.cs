/*
 * Ties user stamp history responses to a user and the outbound sync repository, and adds nothing
 * beyond the base receptor.
 */
using Garvivik.Client.Repositories;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserStampHistoryResponseReceptor : UserStampHistoryResponseReceptorBase
    {
        public UserStampHistoryResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }
    }
}
