/*
 * Turns ad hiding on for one user by loading that user's record, setting the hidden flag, stamping
 * ClientUpdatedAt and saving.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultAdRemovalRepository : DefaultDbRepositoryBase, IAdRemovalRepository
    {
        public DefaultAdRemovalRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public void ActivateAdRemoval(UserId userId, JstClientDateTime now)
        {
            var userData = GetUserData(userId, true);

            // There is no equal-value check, so calling this again still writes and moves
            // ClientUpdatedAt to now.
            userData.IsAdHidden = true;
            userData.ClientUpdatedAt = now;

            UpdateData(userData, false);
        }
    }
}
