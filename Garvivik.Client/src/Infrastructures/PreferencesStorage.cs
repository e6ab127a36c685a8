/*
 * Extension methods over IPreferencesStorage that read and write typed values under the members of
 * the Key enum. Identifiers, plan ids and enums are stored as their underlying integers,
 * flag-style values are merged with bitwise OR, and each getter turns an absent entry into null or
 * a default.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Infrastructures
{
    public static class PreferencesStorage
    {
        public enum Key
        {
            UserClientId,
            InquiryId,
            Passcode,
            LastCreationItem,
            LastDiaryNoteTab,
            StampShopItemLastViewedAt,
            ThemeShopPaidItemLastViewedAt,
            ThemeShopFreeItemLastViewedAt,
            VisitedMasterUpdates,
            LastVisitedAppVersion,
            LastSettingsVisitedAppVersion,
            SelectedStampSet,
            SelectedPagesByStampSet,
            OnboardingCurrentStep,
            CompletedOnboardingSteps,
            HintShownOnViews,
            ShouldInspectExternalCalendarSyncSettings,
            UsedQuotaSizeInMonth,
            CurrentQuotaSizeInMonth,
            NextQuotaResetDate,
            FirstRunFreeThemeActivated,
            PreviousPlanForExpirationGuidance,
            RegisteredToRenewUserClient,
            ForceSynchronizeAll,
            LastUpdateAlertRaisedAt,
            LatestPushNotificationToken,
            ForceOutboundSynchronizeAll,
            OnetimeOutboundSyncOptions,
            PreviousPlanDetailForExpirationGuidance,
            ThemeExpiredNotification,
            LastThemeChangedAt,
            January2020ReviewRequestAppeared,
            DefaultCalendarSetId,
        }


        /// <summary>
        /// Returns null when no 64-bit value is stored; otherwise wraps the stored number back into
        /// a UserClientId.
        /// </summary>
        public static UserClientId? GetUserClientId(this IPreferencesStorage pref)
            => pref.GetInt64(Key.UserClientId) is long userClientId ? new UserClientId(userClientId) : new UserClientId?();

        public static void SetUserClientId(this IPreferencesStorage pref, UserClientId userClientId)
        {
            // The same id is also kept as a decimal string under InquiryId, so id 123 stores 123
            // under UserClientId and "123" under InquiryId.
            pref.Set(Key.UserClientId, UserClientId.UnsafeGetValue(userClientId));
            pref.Set(Key.InquiryId, UserClientId.UnsafeGetValue(userClientId).ToString());
        }
            

        /// <summary>
        /// Checks presence only; any stored number, including zero, counts as set.
        /// </summary>
        public static bool IsUserClientIdSet(this IPreferencesStorage pref)
            => pref.GetInt64(Key.UserClientId).HasValue;

        /// <summary>
        /// An absent entry reads as ViewsToShowHint.None; stored integers are cast back without
        /// checking that they are defined flags.
        /// </summary>
        public static ViewsToShowHint GetHintShownOnViews(this IPreferencesStorage pref)
            => (ViewsToShowHint)(pref.GetInt32(Key.HintShownOnViews) ?? (int)ViewsToShowHint.None);

        /// <summary>
        /// Accumulates flags: a stored 1 combined with a hint valued 4 stores 5, and adding a flag
        /// that is already present leaves the value unchanged.
        /// </summary>
        public static void AddHintShownOnView(this IPreferencesStorage pref, ViewsToShowHint hintShownOnView)
            => pref.Set(Key.HintShownOnViews, (int)pref.GetHintShownOnViews() | (int)hintShownOnView);

        /// <summary>
        /// Yields a PlanId when an integer is stored and null otherwise;
        /// ClearPreviousPlanForExpirationGuidance removes the entry so that this returns null
        /// again.
        /// </summary>
        public static PlanId? GetPreviousPlanForExpirationGuidance(this IPreferencesStorage pref)
            => pref.GetInt32(Key.PreviousPlanForExpirationGuidance).Select(x => new PlanId(x));

        public static void SetPreviousPlanForExpirationGuidance(this IPreferencesStorage pref, PlanId planId)
            => pref.Set(Key.PreviousPlanForExpirationGuidance, PlanId.UnsafeGetValue(planId));

        public static void ClearPreviousPlanForExpirationGuidance(this IPreferencesStorage pref)
            => pref.Remove(Key.PreviousPlanForExpirationGuidance);

        public static AppVersion? GetLastVisitedAppVersion(this IPreferencesStorage pref)
            => GarvivikApplication.TryCreateVersion(pref.GetString(Key.LastVisitedAppVersion));

        public static AppVersion? GetLastSettingsVisitedAppVersion(this IPreferencesStorage pref)
            => GarvivikApplication.TryCreateVersion(pref.GetString(Key.LastSettingsVisitedAppVersion));

        public static OutboundSyncOptions GetOnetimeOutboundSyncOptionsOrDefault(this IPreferencesStorage pref, OutboundSyncOptions defaultValue = OutboundSyncOptions.None)
        {
            var type = pref.GetInt32(Key.OnetimeOutboundSyncOptions);
            // An absent entry yields defaultValue, which AddOnetimeOutboundSyncOptions leaves at
            // None.
            return type == null ? defaultValue : (OutboundSyncOptions)type.Value;
        }
            

        public static CalendarItemCreationType GetLatestCreationItemType(this IPreferencesStorage pref, CalendarItemCreationType @default)
        {
            var type = pref.GetInt32(Key.LastCreationItem);
            // Any stored integer is cast to the enum, even one that no member defines; only an
            // absent entry falls back to the given default.
            return type == null ? @default : (CalendarItemCreationType)type;
        }

        public static void SetLatestCreationItemType(this IPreferencesStorage pref, CalendarItemCreationType type)
            => pref.Set(Key.LastCreationItem, (int)type);

        public static void AddOnetimeOutboundSyncOptions(this IPreferencesStorage pref, OutboundSyncOptions value)
        {
            // Read-modify-write: the new options are ORed into those already stored, so repeated
            // calls accumulate; a stored 2 plus 1 becomes 3.
            var current = pref.GetOnetimeOutboundSyncOptionsOrDefault();
            current |= value;
            pref.Set(Key.OnetimeOutboundSyncOptions, (int)current);
        }
    }
}
