/*
 * Turns the app passcode lock on and off. The passcode itself lives in preferences storage, while
 * an enabled flag lives in the user's preference row in the database. Enabling and disabling write
 * both places, commit the database transaction, and then refresh the user context so cached values
 * pick up the change. IsPasscodeSet looks only at preferences storage.
 */
using System.Linq;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Common
{
    public class Passcode
    {
        /// <summary>
        /// Accepts exactly four ASCII digits. For example, "0427" passes, while "427", "12345" and
        /// "12a4" fail. A null argument throws when Length is read.
        /// </summary>
        public static bool IsValidPasscode(string passcode)
        {
            if (passcode.Length != 4)
            {
                return false;
            }

            if (!passcode.All(x => '0' <= x && x <= '9'))
            {
                return false;
            }

            return true;
        }

        public void EnablePasscode(string newPasscode)
        {
            // An invalid passcode is ignored silently: nothing is stored, nothing is logged and
            // nothing is returned to signal it.
            if (!IsValidPasscode(newPasscode))
            {
                return;
            }

            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.Passcode, newPasscode);

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.PasscodeWithTransaction())
            {
                var preferenceData = repo.GetById(GarvivikApplication.Current.UserContext.UserClientId);
                preferenceData.PasscodeEnabled = true;
                // Setting a new passcode always resets biometric lock to the disabled
                // state.
                preferenceData.BiometricLockStatus = BiometricLockStatus.Disabled;
                preferenceData.ClientUpdatedAt = now;
                repo.Update(preferenceData);
                repo.CompleteTransaction();
            }
            // Reloads the user context so in-memory state reflects PasscodeEnabled and the reset
            // biometric status.
            GarvivikApplication.Current.UserContext.Refresh();
        }

        public void DisablePasscodeIfNotEligible(bool force)
        {
            // Acts only when a passcode is stored and the current plan lacks the PasscodeLock
            // feature.
            if (IsPasscodeSet() && !GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.PasscodeLock))
            {
                // Without force, the passcode is kept while a previous plan is still stored for
                // expiration guidance, and removed once none is stored.
                if (force || PreferencesStorage.GetPreviousPlanForExpirationGuidance(GarvivikApplication.Current.PreferencesStorage) == null)
                {
                    DisablePasscode();
                }
            }
        }

        public void DisablePasscode()
        {
            // The stored passcode is removed first, so IsPasscodeSet turns false even before the
            // database row is updated.
            GarvivikApplication.Current.PreferencesStorage.Remove(PreferencesStorage.Key.Passcode);

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.PasscodeWithTransaction())
            {
                var preferenceData = repo.GetById(GarvivikApplication.Current.UserContext.UserClientId);
                preferenceData.PasscodeEnabled = false;
                preferenceData.ClientUpdatedAt = now;
                repo.Update(preferenceData);
                repo.CompleteTransaction();
            }
            GarvivikApplication.Current.UserContext.Refresh();
        }

        public bool IsPasscodeSet()
        {
            return GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.Passcode) != null;
        }
    }
}
