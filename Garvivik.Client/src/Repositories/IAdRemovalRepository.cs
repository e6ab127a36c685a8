/*
 * Declares a store call that turns on ad removal for a user.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IAdRemovalRepository : IDbRepository, System.IDisposable
    {
        void ActivateAdRemoval(UserId userId, JstClientDateTime now);
    }
}
