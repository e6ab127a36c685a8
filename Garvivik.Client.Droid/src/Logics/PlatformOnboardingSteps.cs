using System;
using Android.Runtime;
using Java.Util;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Logics
{
    /// <summary>
    /// Bit flags, so several steps can be combined. None is the empty set.
    /// </summary>
    [Flags]
    public enum PlatformOnboardingSteps
    {
        None = 0,
        AppealExternalCalendar = 1 << 0,
        AppealFreeTheme = 1 << 1,
        AppealSmartPass = 1 << 2,
        AppealStickyNotificationBar = 1 << 3,
        /// <summary>The steps every user goes through; the sticky notification bar step is added by flag.</summary>
        All = AppealExternalCalendar | AppealFreeTheme | AppealSmartPass,
    }
}
