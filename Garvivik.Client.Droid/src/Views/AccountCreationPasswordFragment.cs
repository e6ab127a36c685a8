/*
 * Collects the password for the new account and submits the registration through the view model,
 * which is given the mail address passed in from the previous step. The register button is enabled
 * only for passwords of at least six characters. Pressing it hides the keyboard, awaits account
 * creation and shows any message; on success it asks the hosting activity to close with a
 * non-cancelled result. The terms text gets two links pointing to fixed URLs. Each resume shows a
 * close icon for up navigation, even though the activity treats up as a return to the mail address
 * step.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Util.Regex;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Infrastructures;
using Android.Views;
using Google.Android.Material.TextField;

namespace Garvivik.Client.Droid.Views
{
    public class AccountCreationPasswordFragment : ViewModelFragmentBase<AccountCreationPasswordFragment.Args, AccountCreationViewModel>
    {
        protected override int LayoutResource => Resource.Layout.v_miscellaneous_account_creation_password_fragment;

        protected override bool RequireApplicationStarted => true;

        public AccountCreationPasswordFragment()
        {
            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(x =>
                {
                    var registerButton = x.View.FindById<Button>(Resource.Id.register_button);

                    var passwordInput = x.View.FindById<TextInputEditText>(Resource.Id.password_input);
                    passwordInput.TextChanged += (s, e) =>
                    {
                        var password = passwordInput.Text;
                        // For example "abc12" (5 characters) keeps the button disabled and
                        // "abc123" (6) enables it; a null Text fails the IsNullOrEmpty check
                        // before Length is read.
                        registerButton.Enabled = !string.IsNullOrEmpty(password) && password.Length >= 6;
                    };

                    registerButton.ClickAsViewAction(this, async () =>
                    {
                        if (Activity?.GetSystemService(Context.InputMethodService) is InputMethodManager inputMethodManager)
                        {
                            if (Activity?.CurrentFocus is { } currentFocus)
                            {
                                inputMethodManager.HideSoftInputFromWindow(currentFocus.WindowToken, default);
                            }
                        }

                        // A null Text is passed as an empty string, matching the mail address
                        // step.
                        var result = await ViewModel.AccountCreateAsync(passwordInput.Text ?? "");
                        result.DisplayMessageIfNeeded(this);
                        if (result.IsSucceeded)
                        {
                            // The close happens only when the host is AccountCreationActivity;
                            // under any other host a successful registration leaves this fragment
                            // on screen.
                            if (Activity is AccountCreationActivity accountCreation)
                            {
                                accountCreation.Close(false);
                            }
                        }
                    }, ExecutingViewState.KeepCurrent);

                    var tcTextView = x.View.FindById<TextView>(Resource.Id.tc_text_view);

                    // Linkify turns each match of the pattern built from the string resource into
                    // a link, and the filter created from TermsUrl supplies the target, so the
                    // displayed wording and the link address are set separately.
                    Android.Text.Util.Linkify.AddLinks(tcTextView, Pattern.Compile(GetString(Resource.String.google_terms_text)), null, null, new Helpers.TransformToStaticUrlFilter(GarvivikResources.TermsUrl));
                    // The privacy policy wording gets its own link the same way; both calls add
                    // links to the same text view.
                    Android.Text.Util.Linkify.AddLinks(tcTextView, Pattern.Compile(GetString(Resource.String.google_privacy_policy_text)), null, null, new Helpers.TransformToStaticUrlFilter(GarvivikResources.PrivacyPolicyUrl));
                })
                .AddTo(LifetimeCleanable);

            OnResumeAsObservable.SubscribeWeakWithLogging(x =>
                {
                    // RequireActivity throws for a detached fragment, so the handler returns
                    // first.
                    if (!this.IsAttached()) return;
                    var activity = (GarvivikActivityBase)RequireActivity();
                    activity.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_close_24px);
                    activity.Appearance?.ApplyPreserved();
                    if (x.IsFirstCall)
                    {
                        var passwordInput = View.FindById<TextInputEditText>(Resource.Id.password_input);
                        // Unlike the mail address step, this step requests focus on the field
                        // before asking for the keyboard, and it does so only on the first resume.
                        passwordInput.RequestFocus();
                        InputMethodManager.FromContext(RequireContext())?.ShowSoftInput(passwordInput, ShowFlags.Implicit);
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
            // Started without awaiting; the view model receives the mail address entered in the
            // previous step.
            viewModel.InitializeAsync(args.MailAddress).Forget();
        }

        protected override void SetupView(AccountCreationViewModel viewModel, View view)
        {
            var pass = view.FindById<TextInputEditText>(Resource.Id.password_input);
            // The password shown comes from the view model, which PrepareSaveInstanceState updates
            // from the field before state is saved.
            pass.Text = viewModel.Password;
        }

        protected override void PrepareSaveInstanceState()
        {
            var password = View.FindById<TextInputEditText>(Resource.Id.password_input).Text ?? "";
            ViewModel.PrepareSavePassword(password);
        }

        public class Args : FragmentArgs<AccountCreationPasswordFragment>
        {
            [MessagePack.Key(0)]
            public string MailAddress { get; set; }
        }
    }
}
