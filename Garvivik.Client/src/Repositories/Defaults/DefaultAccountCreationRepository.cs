/*
 * Gives account creation read and write access to one user's record, passing both straight to the
 * shared base helpers with no checks of its own.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultAccountCreationRepository : DefaultDbRepositoryBase, IAccountCreationRepository
    {
        public DefaultAccountCreationRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public UserData GetUser(UserId userId)
        {
            return GetUserData(userId, true);
        }

        public void Update(UserData data)
        {
            // The whole record is saved as the caller left it; no timestamp is set here.
            UpdateData(data, false);
        }
    }
}
