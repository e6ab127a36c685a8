/*
 * Defines a second premium-label appeal. It reuses the strings of PremiumLabelAppealDialog, passes
 * 0 where the other appeal dialogs pass a drawable resource, and reports under its own tag.
 */
using System;
using System.Reactive;


using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Android.App;

using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public class PremiumLabelSecondaryAppealDialog : FeatureAppealDialog
    {
        // FeatureAppealDialog.NeedsAppealForは使わずに独自で出す

        public static PremiumLabelSecondaryAppealDialog Create()
            => Create<PremiumLabelSecondaryAppealDialog, Result>(
                0,
                Application.Context.GetString(Resource.String.dialog_premium_label_appeal_title),
                Application.Context.GetString(Resource.String.dialog_premium_label_appeal_description),
                Application.Context.GetString(Resource.String.dialog_premium_label_appeal_view_plan_button),
                Application.Context.GetString(Resource.String.dialog_premium_label_appeal_wait_button)
            );

        /// <summary>
        /// Differs from PremiumLabelAppealDialog's tag, which keeps the two dialogs apart even
        /// though their text is the same.
        /// </summary>
        protected override string TrackingEventType => "premium_label_oncreate";

        /// <summary>
        /// Its own result type, passed to Create as TResult.
        /// </summary>
        public class Result : FeatureAppealDialog<Unit>.AnonymousResult { }
    }
}
