/*
 * Defines the appeal dialog for premium subtasks. It fills FeatureAppealDialog's layout with the
 * subtask icon and four strings read through the context the caller passes.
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
    public class PremiumSubtaskAppealDialog : FeatureAppealDialog
    {
        public static PremiumSubtaskAppealDialog Create(Context context)
            => Create<PremiumSubtaskAppealDialog, Result>(
                Resource.Drawable.icon_ad_subtask,
                context.GetString(Resource.String.dialog_premium_subtask_appeal_title),
                context.GetString(Resource.String.dialog_premium_subtask_appeal_description),
                context.GetString(Resource.String.dialog_premium_subtask_appeal_view_plan_button),
                context.GetString(Resource.String.dialog_premium_subtask_appeal_wait_button)
            );

        /// <summary>
        /// The tag given to the base for this dialog.
        /// </summary>
        protected override string TrackingEventType => "premium_subtask";

        /// <summary>
        /// Its own result type, passed to Create as TResult.
        /// </summary>
        public class Result : FeatureAppealDialog<Unit>.AnonymousResult {}
    }
}
