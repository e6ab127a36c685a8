/*
 * Writes a user's daily reminder enabled flag and margin minutes separately, and each write takes
 * the current time from the caller.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IDailyReminderSelectionRepository : IDbRepository
    {
        void UpdateEnabled(UserId userId, bool isEnabled, JstClientDateTime now);
        void UpdateMarginMinutes(UserId userId, MarginMinutes marginMinutes, JstClientDateTime now);
    }
}
