/*
 * Collects the mail address for a new account and asks the view model whether it is available
 * before moving on. The next button is enabled only while the field has text. Pressing it hides
 * the keyboard, awaits the availability check and shows any message the result carries. On success
 * the fragment replaces itself in the shared content container with the password fragment, passing
 * the typed address along. Each resume restores the back-arrow icon, because the password step
 * swaps it for a close icon. The field's text goes into the view model before state is saved, and
 * SetupView writes the view model's address back into the field.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Util.Regex;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using AndroidX.Transitions;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Infrastructures;
using Google.Android.Material.TextField;

namespace Garvivik.Client.Droid.Views
{
    public class AccountCreationMailAddressFragment : ViewModelFragmentBase<AccountCreationMailAddressFragment.Args, AccountCreationViewModel>
    {
        protected override int LayoutResource => Resource.Layout.v_miscellaneous_account_creation_mail_address_fragment;

        protected override bool RequireApplicationStarted => true;

        public AccountCreationMailAddressFragment()
        {
            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(x =>
                {
                    var button = x.View.FindById<Button>(Resource.Id.next_button);

                    var mailAddressInput = x.View.FindById<TextInputEditText>(Resource.Id.mail_address_input);
                    mailAddressInput.TextChanged += (s, e) =>
                    {
                        var mailAddress = mailAddressInput.Text;
                        // Only emptiness is checked here, so text made only of spaces still
                        // enables the button.
                        button.Enabled = !string.IsNullOrEmpty(mailAddress);
                    };

                    button.ClickAsViewAction(this, async () =>
                    {
                        // When the input method service or the focused view is missing, the
                        // keyboard is simply not hidden and the check still runs.
                        if (Activity?.GetSystemService(Context.InputMethodService) is InputMethodManager inputMethodManager)
                        {
                            if (Activity?.CurrentFocus is { } currentFocus)
                            {
                                inputMethodManager.HideSoftInputFromWindow(currentFocus.WindowToken, default);
                            }
                        }

                        var text = View.FindById<TextInputEditText>(Resource.Id.mail_address_input);

                        // A null Text is sent as an empty string, so the view model always
                        // receives a string.
                        var result = await ViewModel.CheckEmailAddressAvailabilityAsync(text.Text ?? "");
                        result.DisplayMessageIfNeeded(this);
                        if (result.IsSucceeded)
                        {
                            var transaction = ParentFragmentManager.BeginTransaction();

                            // ParentFragmentManager is the activity's manager, and marking the
                            // password fragment primary is what lets the activity's back handling
                            // return to this step; the right-edge slide marks a move forward.
                            var fragment = new AccountCreationPasswordFragment.Args { MailAddress = text.Text ?? "" }.CreateFragment();
                            fragment.EnterTransition = new Slide { SlideEdge = (int)GravityFlags.Right };
                            transaction.Replace(Resource.Id.content, fragment);
                            transaction.SetPrimaryNavigationFragment(fragment);
                            transaction.Commit();
                        }
                    }, ExecutingViewState.KeepCurrent);
                })
                .AddTo(LifetimeCleanable);

            OnResumeAsObservable.SubscribeWeakWithLogging(x =>
                {
                    // RequireActivity throws for a detached fragment, so the handler returns
                    // before reaching it.
                    if (!this.IsAttached()) return;

                    var activity = (GarvivikActivityBase)RequireActivity();
                    activity.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back_24px);
                    activity.Appearance?.ApplyPreserved();
                    if (x.IsFirstCall)
                    {
                        var mailAddressInput = View.FindViewById<TextInputEditText>(Resource.Id.mail_address_input);
                        // Only the first resume asks for the keyboard, so coming back to this
                        // fragment later does not bring it up again.
                        InputMethodManager.FromContext(RequireContext())?.ShowSoftInput(mailAddressInput, ShowFlags.Implicit);
                    }

                })
                .AddTo(LifetimeCleanable);
        }

        protected override AccountCreationViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new AccountCreationViewModel(lifecycle);
        }

        protected override void InitializeViewModel(AccountCreationViewModel viewModel, Args args)
        {
            // Initialization is started without awaiting; the address is empty on first entry and
            // is the previously typed address when the activity returns from the password step.
            viewModel.InitializeAsync(args.MailAddress).Forget();
        }

        protected override void SetupView(AccountCreationViewModel viewModel, View view)
        {
            var text = view.FindById<TextInputEditText>(Resource.Id.mail_address_input);
            text.Text = viewModel.EmailAddress;
        }

        protected override void PrepareSaveInstanceState()
        {
            var mailAddress = View.FindById<TextInputEditText>(Resource.Id.mail_address_input).Text ?? "";
            ViewModel.PrepareSaveMainAddress(mailAddress);
        }

        public class Args : FragmentArgs<AccountCreationMailAddressFragment>
        {
            [MessagePack.Key(0)]
            public string MailAddress { get; set; }
        }
    }
}
