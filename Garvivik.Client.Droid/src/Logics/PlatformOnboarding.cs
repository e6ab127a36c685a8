/*
 * Drives the Android onboarding sequence on top of the shared step-completion tracking, adding a
 * sticky notification bar step that is enabled by a flag in volatile storage. GetCurrentStepAsync
 * walks the steps in a fixed order. It marks a step completed when its condition makes it
 * unnecessary, and returns the first step that still needs showing, or None. The SmartPass branch
 * is where the flag gets set, so the sticky bar step can only appear after it. Logout clears both
 * the completed steps and the flag.
 */
using JetBrains.Annotations;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Introduction;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Logics
{
    [PublicAPI]
    public class PlatformOnboarding : Onboarding<PlatformOnboardingSteps>
    {
        /// <summary>
        /// A missing stored value counts as disabled.
        /// </summary>
        private bool StickyNotificationBarOnboardingEnabled => 
            PlatformGarvivikApplication.Current.PlatformVolatileStorage.GetBoolean(PlatformVolatileStorage.Key.StickyNotificationBarOnboardingEnabled) ?? false;

        protected override PlatformOnboardingSteps GetAllSteps()
        {
            // The sticky bar step is added to All only while the flag is on.
            return PlatformOnboardingSteps.All
                   | (StickyNotificationBarOnboardingEnabled ? PlatformOnboardingSteps.AppealStickyNotificationBar : PlatformOnboardingSteps.None);
        }

        public override void CleanForLogout()
        {
            ReplaceStepCompleted(PlatformOnboardingSteps.None);
            PlatformGarvivikApplication.Current.PlatformVolatileStorage.Remove(PlatformVolatileStorage.Key.StickyNotificationBarOnboardingEnabled);
        }

        public override void MigrationCompleted()
        {
            // After migration, only the external calendar step is recorded as completed.
            ReplaceStepCompleted(PlatformOnboardingSteps.AppealExternalCalendar);
        }

        public async Task<PlatformOnboardingSteps> GetCurrentStepAsync()
        {
            if (!IsStepCompleted(PlatformOnboardingSteps.AppealExternalCalendar)) return PlatformOnboardingSteps.AppealExternalCalendar;

            if (!IsStepCompleted(PlatformOnboardingSteps.AppealSmartPass))
            {
                // SmartPass users skip the appeal and instead enable the sticky bar step, which
                // the check below then returns because it is not yet completed.
                if (PlatformGarvivikApplication.Current.IsSmartPass())
                {
                    PlatformGarvivikApplication.Current.PlatformVolatileStorage.Set(PlatformVolatileStorage.Key.StickyNotificationBarOnboardingEnabled, true);
                    SetStepCompleted(PlatformOnboardingSteps.AppealSmartPass);
                }

                else if (GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.Grade != PlanGrade.Free)
                {
                    // Users on any paid grade also skip the appeal, but without enabling the
                    // sticky bar step.
                    SetStepCompleted(PlatformOnboardingSteps.AppealSmartPass);
                }
                else
                {
                    return PlatformOnboardingSteps.AppealSmartPass;
                }
            }

            if (StickyNotificationBarOnboardingEnabled && !IsStepCompleted(PlatformOnboardingSteps.AppealStickyNotificationBar))
            {
                // 要件上、onboardingSteps の次の項目は sticky nofication の有効化ステップになるので、
                // 必ず表示するようにコーディング
                return PlatformOnboardingSteps.AppealStickyNotificationBar;
            }

            if (!IsStepCompleted(PlatformOnboardingSteps.AppealFreeTheme))
            {
                // The free theme step is shown only when the shop check returns true. Otherwise it
                // is marked completed, so later calls skip the awaited check.
                var shouldShowThemePresentShopAsync = await ShouldShowThemePresentShopAsync().ConfigureAwait(false);
                if (!shouldShowThemePresentShopAsync)
                {
                    SetStepCompleted(PlatformOnboardingSteps.AppealFreeTheme);
                }
                else
                {
                    return PlatformOnboardingSteps.AppealFreeTheme;
                }
            }

            // Reached only when every step is completed or was skipped above.
            return PlatformOnboardingSteps.None;
        }
    }
}
