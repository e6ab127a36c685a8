/*
 * An onboarding appeal dialog that differs from its base only in reporting the free-theme hidden
 * tracking event type.
 */
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Button;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;

namespace Garvivik.Client.Droid.Views;

public class FreeThemeAppealDialog : OnboardingAppealDialog
{
    /// <summary>
    /// Replaces the base class's null event type with a concrete constant.
    /// </summary>
    protected override string TrackingEventType { get; }
        = TrackingEventTypes.AppealDialogFreeThemeHidden;
}
