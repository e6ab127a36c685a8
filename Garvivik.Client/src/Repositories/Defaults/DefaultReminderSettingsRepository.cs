/*
 * Switches the announcement flag and the promotion flag of one user client. Each setter loads that
 * client's preference record, returns without writing when the flag already has the requested
 * value, and otherwise sets it, stamps ClientUpdatedAt and saves.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultReminderSettingsRepository : DefaultDbRepositoryBase, IReminderSettingsRepository
    {
        public DefaultReminderSettingsRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public void UpdateAnnouncementEnabled(UserClientId userClientId, bool announcementEnabled, JstClientDateTime now)
        {
            // The result is used with no null check, so a preference record must exist for this
            // client.
            var preferenceData = GetUserClientPreferenceData(userClientId, true);

            if (preferenceData.AnnouncementEnabled == announcementEnabled)
            {
                return;
            }

            preferenceData.AnnouncementEnabled = announcementEnabled;
            preferenceData.ClientUpdatedAt = now;

            UpdateData(preferenceData, false);
        }

        public void UpdatePromotionEnabled(UserClientId userClientId, bool promotionEnabled, JstClientDateTime now)
        {
            var preferenceData = GetUserClientPreferenceData(userClientId, true);

            // An unchanged value skips the save, so ClientUpdatedAt only moves on a real change.
            if (preferenceData.PromotionEnabled == promotionEnabled)
            {
                return;
            }

            preferenceData.PromotionEnabled = promotionEnabled;
            preferenceData.ClientUpdatedAt = now;

            UpdateData(preferenceData, false);
        }
    }
}
