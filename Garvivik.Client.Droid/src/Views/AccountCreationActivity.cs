/*
 * Hosts the two-step account creation flow in one activity: the mail address fragment is shown
 * first, the password fragment later replaces it in the same content area, and back and up
 * navigation either return to the mail address step or close the activity as cancelled. Back
 * handling tells the steps apart by the fragment manager's primary navigation fragment. The
 * password fragment ends the flow by calling Close with false, so the caller receives a result
 * saying whether it was cancelled.
 */
using AndroidX.Fragment.App;
using Java.Lang;
using Java.Util.Regex;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using System;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Transitions;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_account_creation", WindowSoftInputMode = SoftInput.StateVisible, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AccountCreationActivity : ViewModelActivityBase<AccountDetailActivity.Args, EmptyViewModel>
    {
        protected override int LayoutResource => Resource.Layout.v_miscellaneous_account_creation_activity;

        protected override ToolbarType ToolbarType => ToolbarType.Back;

        protected override bool RequireApplicationStarted => true;
        protected override bool RequireReloadOnResumed => false;

        protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return EmptyViewModel.Instance;
        }

        public AccountCreationActivity()
        {
            OnResumeAsObservable
                .SubscribeWeakWithLogging(x =>
                {
                    // Only the first resume installs a fragment, with an empty address and no
                    // animation; later resumes leave whichever step is showing in place.
                    if (x.IsFirstCall)
                    {
                        // 初回呼出時に表示する fragment を切り替えておく
                        MoveAccountCreationMailAddress("", false);
                    }
                })
                .AddTo(LifetimeCleanable);
        }

        protected override void InitializeViewModel(EmptyViewModel viewModel, AccountDetailActivity.Args args)
        {
        }

        protected override void OnViewCreated()
        {
        }

        protected override void SetupView(EmptyViewModel viewModel)
        {
        }

        public override bool OnSupportNavigateUp()
        {
            // Fragment の挙動が難しいので、一旦back押下扱いに
            OnBackPressed();
            // 自前で完結できているため、それ以上の基室処理はもう済んでるのでここでreturn
            return false;
        }

        public override void OnBackPressed()
        {
            var currentFragment = SupportFragmentManager.PrimaryNavigationFragment;
            // From the password step, back returns to the mail address step with the address held
            // by its view model, so the user does not retype it; any other fragment, the mail
            // address step included, closes the activity as cancelled.
            if (currentFragment is AccountCreationPasswordFragment x)
            {
                MoveAccountCreationMailAddress(x.ViewModel.EmailAddress, true);
            }
            else
            {
                Close(true);
            }
        }

        void MoveAccountCreationMailAddress(string emailAddress, bool useTransition)
        {
            var transaction = SupportFragmentManager.BeginTransaction();
            var fragment = new AccountCreationMailAddressFragment.Args { MailAddress = emailAddress }.CreateFragment();
            if (useTransition)
            {
                // The slide from the left edge marks a move backwards, mirroring the right-edge
                // slide the mail address step uses when going forward.
                fragment.EnterTransition = new Slide { SlideEdge = (int)GravityFlags.Left };
            }
            transaction.Replace(Resource.Id.content, fragment);
            // Marking the new fragment primary is what lets OnBackPressed find it later through
            // PrimaryNavigationFragment.
            transaction.SetPrimaryNavigationFragment(fragment);
            transaction.Commit();
        }

        public void Close(bool isCanceled)
        {
            var result = new AccountCreationResult
            {
                IsCanceled = isCanceled,
            };
            // IsCanceled is true for back navigation and false only when the password step reports
            // a successful registration.
            FinishWithResult(result);
        }

        public class Args : ActivityArgs<AccountCreationActivity>
        {
        }

        [MessagePackObject]
        public class AccountCreationResult : ViewResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }
        }
    }
}
