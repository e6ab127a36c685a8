/*
 * Toggles two per-client reminder settings, announcements and promotions. Unlike the user-level
 * preferences elsewhere, both are keyed by the user client id. Each toggle writes in its own
 * transaction with the client time, then reloads the user client preference for that same id.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class ReminderSettings : ProcedureBase
    {
        public void UpdateAnnouncementEnabled(bool announcementEnabled)
        {
            using (var repo = DbRepositories.ReminderSettingsWithTransaction())
            {
                repo.UpdateAnnouncementEnabled(GarvivikApplication.Current.UserContext.UserClientId,
                    announcementEnabled, GarvivikApplication.Current.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }

            // The refresh is given the client id explicitly and runs after the transaction block,
            // so it reloads the record just written.
            GarvivikApplication.Current.UserContext.UserClientPreference.Refresh(
                GarvivikApplication.Current.UserContext.UserClientId);
        }

        public void UpdatePromotionEnabled(bool promotionEnabled)
        {
            using (var repo = DbRepositories.ReminderSettingsWithTransaction())
            {
                repo.UpdatePromotionEnabled(GarvivikApplication.Current.UserContext.UserClientId,
                    promotionEnabled, GarvivikApplication.Current.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext
                .UserClientPreference.Refresh(GarvivikApplication.Current.UserContext.UserClientId);
        }
    }
}
