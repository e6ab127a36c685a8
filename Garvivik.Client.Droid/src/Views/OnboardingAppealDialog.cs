/*
 * An abstract appeal dialog base that supplies a null tracking event type for subclasses to
 * override.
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

public abstract class OnboardingAppealDialog : FeatureAppealDialog
{
    /// <summary>
    /// The null-forgiving operator returns null under a non-nullable type.
    /// </summary>
    protected override string TrackingEventType => null!;
}
