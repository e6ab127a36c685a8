/*
 * Defines the appeal dialog for premium labels. It fills FeatureAppealDialog's layout with the
 * color icon and four strings read through the application context.
 */
using System;
using System.Reactive;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Android.App;

using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public class PremiumLabelAppealDialog : FeatureAppealDialog
    {
        public static PremiumLabelAppealDialog Create()
            => Create<PremiumLabelAppealDialog, Result>(
                Resource.Drawable.icon_ad_color,
                Application.Context.GetString(Resource.String.dialog_premium_label_appeal_title),
                Application.Context.GetString(Resource.String.dialog_premium_label_appeal_description),
                Application.Context.GetString(Resource.String.dialog_premium_label_appeal_view_plan_button),
                Application.Context.GetString(Resource.String.dialog_premium_label_appeal_wait_button)
            );

        /// <summary>
        /// The tag given to the base. The secondary label dialog reuses these strings but sends its
        /// own tag.
        /// </summary>
        protected override string TrackingEventType => "premium_label";

        /// <summary>
        /// Its own result type, passed to Create as TResult.
        /// </summary>
        public class Result : FeatureAppealDialog<Unit>.AnonymousResult {}
    }
}
