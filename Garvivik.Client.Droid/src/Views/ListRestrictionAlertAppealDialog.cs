/*
 * Defines the appeal dialog about the premium list restriction. It fills FeatureAppealDialog's
 * layout with the restricted-field icon and with strings read through the application context. Its
 * second button uses a help label instead of a wait label.
 */
using System;
using System.Reactive;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Android.App;

namespace Garvivik.Client.Droid.Views
{
    public class ListRestrictionAlertAppealDialog : FeatureAppealDialog
    {
        public static ListRestrictionAlertAppealDialog Create()
            => Create<ListRestrictionAlertAppealDialog, Result>(
                Resource.Drawable.icon_ad_restricted_field,
                Application.Context.GetString(Resource.String.dialog_premium_list_restriction_appeal_title),
                Application.Context.GetString(Resource.String.dialog_premium_list_restriction_appeal_description),
                Application.Context.GetString(Resource.String.dialog_premium_list_restriction_appeal_view_plan_button),
                Application.Context.GetString(Resource.String.dialog_premium_list_restriction_appeal_help_button)
            );

        /// <summary>
        /// The tag given to the base. PremiumListRestrictionAppealDialog uses the same prefix with
        /// an added suffix.
        /// </summary>
        protected override string TrackingEventType => "premium_list_restriction";

        /// <summary>
        /// Its own result type, passed to Create as TResult.
        /// </summary>
        public class Result : FeatureAppealDialog<Unit>.AnonymousResult {}
    }
}
