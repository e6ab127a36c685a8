/*
 * Defines the second list-restriction appeal. It uses the restricted-field icon and the
 * second-appeal strings read through the application context, and its buttons lead to the plans
 * and to help.
 */
using System;
using System.Reactive;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Android.App;

namespace Garvivik.Client.Droid.Views
{
    public class PremiumListRestrictionAppealDialog : FeatureAppealDialog
    {
        public static PremiumListRestrictionAppealDialog Create()
            => Create<PremiumListRestrictionAppealDialog, Result>(
                Resource.Drawable.icon_ad_restricted_field,
                Application.Context.GetString(Resource.String.dialog_premium_list_restriction_second_appeal_title),
                Application.Context.GetString(Resource.String.dialog_premium_list_restriction_second_appeal_description),
                Application.Context.GetString(Resource.String.dialog_premium_list_restriction_second_appeal_view_plan_button),
                Application.Context.GetString(Resource.String.dialog_premium_list_restriction_second_appeal_help_button)
            );

        /// <summary>
        /// A tag of its own, separate from ListRestrictionAlertAppealDialog's, even though both
        /// dialogs use the same icon and button pattern.
        /// </summary>
        protected override string TrackingEventType => "premium_list_restriction_oncreate";

        /// <summary>
        /// Its own result type, passed to Create as TResult.
        /// </summary>
        public class Result : FeatureAppealDialog<Unit>.AnonymousResult {}
    }
}
