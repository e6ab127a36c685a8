/*
 * Defines the appeal dialog for the passcode lock. NeedsAppealFor checks only the current plan.
 * Create fills FeatureAppealDialog's layout with the passcode icon and with strings read through
 * the caller's context rather than the application context.
 */
using System;
using System.Reactive;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Android.App;
using Android.Content;

using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public class PasscodeAppealDialog : FeatureAppealDialog
    {
        /// <summary>
        /// True when the current plan lacks the passcode lock. Nothing else about the user is checked.
        /// </summary>
        public static bool NeedsAppealFor(IUserContext userContext) => !userContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.PasscodeLock);

        /// <summary>
        /// Strings are resolved through the passed context, so that context's resource
        /// configuration decides the text shown.
        /// </summary>
        public static PasscodeAppealDialog Create(Context context)
            => Create<PasscodeAppealDialog, Result>(
                Resource.Drawable.icon_ad_passcode,
                context.GetString(Resource.String.dialog_passcode_appeal_title),
                context.GetString(Resource.String.dialog_passcode_appeal_description),
                context.GetString(Resource.String.dialog_passcode_appeal_view_plan_button),
                context.GetString(Resource.String.dialog_passcode_appeal_wait_button)
            );

        /// <summary>
        /// The tag given to the base for this dialog.
        /// </summary>
        protected override string TrackingEventType => "basic_passcode";

        /// <summary>
        /// Its own result type, passed to Create as TResult.
        /// </summary>
        public class Result : FeatureAppealDialog<Unit>.AnonymousResult {}
    }
}
