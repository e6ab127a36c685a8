/*
 * Defines an appeal dialog for accounts that are not registered yet. NeedsAppealFor tells callers
 * whether to show it. Create fills the shared FeatureAppealDialog layout with an icon, a title, a
 * description and two button labels, all read from app resources through the application context.
 */
using System;
using System.Reactive;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Android.App;

using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public class AccountImageAppealDialog : FeatureAppealDialog
    {
        /// <summary>
        /// Only accounts whose registration is not yet done get this prompt (its OK opens account
        /// creation); a registered account returns false.
        /// </summary>
        public static bool NeedsAppealFor(IUserContext userContext) => userContext.RegistrationType.Value == RegistrationType.Unregistered;

        public static AccountImageAppealDialog Create()
            => Create<AccountImageAppealDialog, Result>(
                Resource.Drawable.icon_ad_account,
                Application.Context.GetString(Resource.String.dialog_account_image_appeal_title),
                Application.Context.GetString(Resource.String.dialog_account_image_appeal_description),
                Application.Context.GetString(Resource.String.dialog_account_image_appeal_view_plan_button),
                Application.Context.GetString(Resource.String.dialog_account_image_appeal_wait_button)
            );

        /// <summary>
        /// A fixed tag that this class hands to its base. Each appeal dialog here overrides it with
        /// a different string.
        /// </summary>
        protected override string TrackingEventType => "registration_image";

        /// <summary>
        /// An empty subclass that gives this dialog its own result type, passed to Create as the
        /// second type argument.
        /// </summary>
        public class Result : FeatureAppealDialog<Unit>.AnonymousResult {}
    }
}
