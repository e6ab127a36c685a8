/*
 * Tracks onboarding progress as a flag enum TSteps, stored as one Int32 under
 * CompletedOnboardingSteps in preferences storage. Subclasses supply the full set of steps through
 * GetAllSteps and handle logout and migration. Completed steps are read from storage on every
 * call, so the class keeps no state of its own. The class can also update the OS calendar display
 * setting and ask the server whether the first-run present theme shop is available.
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

namespace Garvivik.Client.Logics.Procedures.Introduction
{
    public abstract class Onboarding<TSteps> : ProcedureBase, IOnboarding
        where TSteps : Enum
    {
        /// <summary>
        /// This ANDs all steps with the complement of the completed steps. For example, all = 7 and
        /// completed = 3 gives 7 &amp; ~3 = 4, which is not zero, so the result is true. Completed
        /// bits outside GetAllSteps are ignored.
        /// </summary>
        public bool HasIncompleteSteps =>
            (ToInt32(GetAllSteps()) & ~ToInt32(GetCompletedSteps())) != 0;

        protected abstract TSteps GetAllSteps();

        /// <summary>
        /// A missing preference is read as 0, meaning no steps are completed.
        /// </summary>
        private TSteps GetCompletedSteps() =>
            FromInt32(GarvivikApplication.Current.PreferencesStorage.GetInt32(PreferencesStorage.Key
                .CompletedOnboardingSteps) ?? 0);

        /// <summary>
        /// HasFlag is true only when every bit of step is set, and it is always true for a step
        /// whose value is zero.
        /// </summary>
        public bool IsStepCompleted(TSteps step) => GetCompletedSteps().HasFlag(step);

        /// <summary>
        /// OR adds the step's bits and keeps those already stored. For example, stored 1 and step 4
        /// are saved as 5.
        /// </summary>
        public void SetStepCompleted(TSteps step) =>
            ReplaceStepCompleted(FromInt32(ToInt32(GetCompletedSteps()) | ToInt32(step)));

        /// <summary>
        /// This overwrites the stored value as a whole, so it can also clear steps.
        /// </summary>
        public void ReplaceStepCompleted(TSteps steps) =>
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.CompletedOnboardingSteps,
                ToInt32(steps));

        /// <summary>
        /// The cached UserAppPreference is refreshed after the commit so it picks up the new value.
        /// </summary>
        public void UpdateShowOSCalendar(bool showOSCalendar)
        {
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                settingsRepository.UpdateShowOSCalendar(UserId, showOSCalendar,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserAppPreference.Refresh();
        }

        /// <summary>
        /// Any failure, network or otherwise, is logged and treated as false. ConfigureAwait(false)
        /// lets the continuation run off the caller's context.
        /// </summary>
        protected async Task<bool> ShouldShowThemePresentShopAsync()
        {
            try
            {
                var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext);
                var response = await api.Commerce.GetAvailableThemeShopsAsync(new GetAvailableThemeShopsRequest())
                    .ConfigureAwait(false);

                return response.AvailableShops.Contains(ThemeShopType.FirstRunPresent);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Convert.ToInt32 throws OverflowException for enum values outside the Int32 range.
        /// </summary>
        private int ToInt32(TSteps steps) => Convert.ToInt32(steps);

        private TSteps FromInt32(int steps) => (TSteps) Enum.ToObject(typeof(TSteps), steps);
        
        public abstract void CleanForLogout();
        
        public abstract void MigrationCompleted();
    }
}
