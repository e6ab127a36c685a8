/*
 * Changes a user's daily reminder preference: whether it is on, and its margin in minutes. Each
 * setter picks that user's row whose UserClientId is 0, sets one field, stamps ClientUpdatedAt and
 * saves without comparing to the old value.
 */
using System.Linq;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultDailyReminderSelectionRepository: DefaultDbRepositoryBase, IDailyReminderSelectionRepository
    {
        public DefaultDailyReminderSelectionRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public void UpdateEnabled(UserId userId, bool isEnabled, JstClientDateTime now)
        {
            var rawUserId = UserId.UnsafeGetValue(userId);

            // First throws InvalidOperationException when no such row exists, so the row must
            // already be stored before either setter runs.
            var preferenceData = EnumerateDailyReminderPreferenceData(x => x.UserId == rawUserId && x.UserClientId == 0, null, OrderMode.Ascending)
                .First();

            preferenceData.IsEnabled = isEnabled;
            preferenceData.ClientUpdatedAt = now;

            UpdateData(preferenceData, false);
        }

        public void UpdateMarginMinutes(UserId userId, MarginMinutes marginMinutes, JstClientDateTime now)
        {
            var rawUserId = UserId.UnsafeGetValue(userId);

            var preferenceData = EnumerateDailyReminderPreferenceData(x => x.UserId == rawUserId && x.UserClientId == 0, null, OrderMode.Ascending)
                .First();

            // There is no equal-value check, so the timestamp moves even when the margin is
            // unchanged.
            preferenceData.MarginMinutes = marginMinutes;
            preferenceData.ClientUpdatedAt = now;

            UpdateData(preferenceData, false);
        }
    }
}
