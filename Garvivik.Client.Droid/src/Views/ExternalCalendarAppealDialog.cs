/*
 * An onboarding appeal dialog that differs from its base only in reporting the external-calendar
 * hidden tracking event type.
 */
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;

namespace Garvivik.Client.Droid.Views;

public class ExternalCalendarAppealDialog : OnboardingAppealDialog
{
    /// <summary>
    /// Replaces the base class's null event type with a concrete constant.
    /// </summary>
    protected override string TrackingEventType { get; }
        = TrackingEventTypes.AppealDialogExternalCalendarHidden;
}
