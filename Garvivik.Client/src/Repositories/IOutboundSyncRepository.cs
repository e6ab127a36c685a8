/*
 * Declares outbound sync storage, joining the sync and purchase-status base interfaces with
 * loading and updating user data.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IOutboundSyncRepository : IOutboundSyncRepositoryImpl, IPurchaseStatusesUpdateRepository
    {
        [NotNull] UserData GetUserById(UserId userId);
        void Update(UserData data);
    }
}
