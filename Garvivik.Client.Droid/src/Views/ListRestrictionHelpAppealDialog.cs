/*
 * Defines the help version of the list-restriction appeal. It uses the same icon as the other
 * restriction dialogs, with a title, a description and two button labels read through the
 * application context. The second button offers to show a description.
 */
using System;
using System.Reactive;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Android.App;

namespace Garvivik.Client.Droid.Views
{
    public class ListRestrictionHelpAppealDialog : FeatureAppealDialog
    {
        public static ListRestrictionHelpAppealDialog Create()
            => Create<ListRestrictionHelpAppealDialog, Result>(
                Resource.Drawable.icon_ad_restricted_field,
                Application.Context.GetString(Resource.String.dialog_list_restriction_help_appeal_title),
                Application.Context.GetString(Resource.String.dialog_list_restriction_help_appeal_description),
                Application.Context.GetString(Resource.String.dialog_list_restriction_help_appeal_view_plan_button),
                Application.Context.GetString(Resource.String.dialog_list_restriction_help_appeal_show_description_button)
            );

        /// <summary>
        /// A distinct tag given to the base for this dialog.
        /// </summary>
        protected override string TrackingEventType => "premium_list_restriction_help";

        /// <summary>
        /// Its own result type, passed to Create as TResult.
        /// </summary>
        public class Result : FeatureAppealDialog<Unit>.AnonymousResult {}
    }
}
