/*
 * Holds app-level checks that share no state. One asks the server whether the first-run present
 * theme shop is available and wraps the answer in LogicResult. The others compare the running
 * version with versions stored in preferences, to decide whether the new-version announcement was
 * seen and whether the settings button should be promoted.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Commerce;
using Nito.AsyncEx;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class Miscellaneous : ProcedureBase
    {
        /// <summary>
        /// Failures come back as a failed LogicResult carrying the exception instead of a plain
        /// false. The await resumes on the captured context.
        /// </summary>
        public async Task<LogicResult<bool>> CheckFirstRunPresentShopAvailabilityAsync()
        {
            try
            {
                var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext);
                var response = await api.Commerce.GetAvailableThemeShopsAsync(new GetAvailableThemeShopsRequest());

                return LogicResult.Success(response.AvailableShops.Contains(ThemeShopType.FirstRunPresent));
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return LogicResult.FromException(e).OfType<bool>();
            }
        }

        public bool IsNewVersionAnnouncementVisited()
        {
            // When no visited version is stored, the current version is used, so a fresh install
            // counts as visited.
            var lastVisitedAppVersion =
                PreferencesStorage.GetLastVisitedAppVersion(GarvivikApplication.Current.PreferencesStorage) ??
                GarvivikApplication.Current.Version;

            // For example, stored 2.3 with current 2.4 gives false until
            // VisitNewVersionAnnouncement stores 2.4.
            return GarvivikApplication.Current.Version <= lastVisitedAppVersion;
        }

        public void VisitNewVersionAnnouncement()
        {
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.LastVisitedAppVersion,
                GarvivikApplication.Current.Version.VersionString);
        }

        public bool ShouldPromoteSettingsButton()
        {
            var lastSettingsVisitedAppVersion =
                PreferencesStorage.GetLastSettingsVisitedAppVersion(
                    GarvivikApplication.Current.PreferencesStorage);

            // With no stored version the result is true. Otherwise only the Minor parts are
            // compared: stored 2.3 against current 2.4 gives true, and 2.4 against 2.4 gives
            // false.
            return lastSettingsVisitedAppVersion is null
                   || lastSettingsVisitedAppVersion.Value.Minor < GarvivikApplication.Current.Version.Minor;
        }
    }
}
