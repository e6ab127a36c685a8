/*
 * Shows the passcode screen as an overlay activity, either to verify the user or, in other modes,
 * as a dismissible screen with a close button. Digit and erase input from the on-screen keypad or
 * from hardware keys goes to the PasscodeViewModel. Its Input, DisplayText and Completed streams
 * drive the four placeholder images, the title and message texts, and closing the activity. In
 * Verify mode the toolbar row is hidden, up navigation is refused and back sends the user home
 * instead of leaving. When the view model prefers biometric lock and the device can authenticate,
 * a biometric prompt is shown, and a successful result lets the view model end the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Biometric;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Garvivik.Client.Themes;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_common_passcode", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class PasscodeActivity : OverlayActivityBase<PasscodeActivity.Args, PasscodeViewModel>
    {
        public class Args : OverlayActivityArgs<PasscodeActivity>
        {
            [IgnoreMember]
            public override OverlayPriority  Priority => OverlayPriority.Passcode;

            [Key(1)]
            public PasscodeInput.InputMode Mode { get; set; }

            [Key(2)]
            public ActivityFlags ActivityFlags { get; set; }

            /// <summary>
            /// The stored flags are added to the intent built by the base class, so the caller
            /// decides the launch flags.
            /// </summary>
            public override Intent ToIntent(Context context)
                => base.ToIntent(context).AddFlags(ActivityFlags);
        }

        /// <summary>
        /// Keyed by place and filled state, so at most eight drawables, four places times two
        /// states, are loaded per activity instance.
        /// </summary>
        private readonly Dictionary<(int placeNumber, bool hasInput), Drawable> _placeholderImageCache = new Dictionary<(int placeNumber, bool hasInput), Drawable>();

        protected override bool RequireApplicationStarted => true;

        public override GarvivikActivityBase.IStatusBarSettings StatusBarSettings
            =>  Arguments?.Mode == PasscodeInput.InputMode.Verify
            ?    GarvivikActivityBase.KnownStatusBarSettings.Light
            :    GarvivikActivityBase.KnownStatusBarSettings.Default;

        protected override int LayoutResource => Resource.Layout.activity_passcode;

        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        private Button[] _keyButtons;

        protected override PasscodeViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new PasscodeViewModel(lifecycle);

        protected override void InitializeViewModel(PasscodeViewModel viewModel, Args args)
        {
            // Missing arguments throw ArgumentNullException before the view model starts;
            // initialization is not awaited.
            viewModel.InitializeAsync(args?.Mode ?? throw new ArgumentNullException(nameof(args))).Forget();
        }

        protected override void OnViewCreated()
        {
            var toolbar = FindViewById<ThemeToolbar>(Resource.Id.toolbar);

            // In Verify mode the toolbar's parent row is made invisible, which keeps its space in
            // the layout; other modes use the toolbar as the action bar with a close icon as the
            // up indicator.
            if (Arguments?.Mode == PasscodeInput.InputMode.Verify)
            {
                if (toolbar.Parent is LinearLayout parent)
                {
                    parent.Visibility = ViewStates.Invisible;
                }
            }
            else
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_action_close);
            }

            // The ids are listed in digit order, so _keyButtons[n] is the button for digit n,
            // which OnKeyDown relies on to move focus.
            _keyButtons = Array.ConvertAll(
                new[]
                {
                    Resource.Id.keyButton0,
                    Resource.Id.keyButton1,
                    Resource.Id.keyButton2,
                    Resource.Id.keyButton3,
                    Resource.Id.keyButton4,
                    Resource.Id.keyButton5,
                    Resource.Id.keyButton6,
                    Resource.Id.keyButton7,
                    Resource.Id.keyButton8,
                    Resource.Id.keyButton9,
                }, x => FindViewById<Button>(x));

            foreach (var (keyButton, index) in _keyButtons.Select((x, i) => (x, i)))
            {
                // Each iteration captures its own index, so button 7 always enters 7.
                keyButton.ClickAsViewAction(this, () => ViewModel.Enter(index));
            }

            FindViewById<Button>(Resource.Id.keyButtonErase).ClickAsViewAction(this, () => ViewModel.Erase());
        }

        protected override void SetupView(PasscodeViewModel viewModel)
        {
            viewModel.Input.SubscribeWeakWithLogging(x =>
            {
                // Place n shows as filled once the input has at least n characters; for input
                // length 2, places 1 and 2 are filled and 3 and 4 are empty.
                SetPlaceholderImage(Resource.Id.imagePlaceholder1, 1, x.Length >= 1);
                SetPlaceholderImage(Resource.Id.imagePlaceholder2, 2, x.Length >= 2);
                SetPlaceholderImage(Resource.Id.imagePlaceholder3, 3, x.Length >= 3);
                SetPlaceholderImage(Resource.Id.imagePlaceholder4, 4, x.Length >= 4);
            }).AddTo(SetupViewCleanable);

            viewModel.DisplayText.SubscribeWeakWithLogging(x =>
            {
                var title = FindViewById<TextView>(Resource.Id.title);
                var message = FindViewById<TextView>(Resource.Id.message);
                var mainColor = GarvivikApplication.Current.Theme.Current.MainColor;

                title.Text = x.title;
                title.SetTextColor(mainColor.ToAndroidColor());

                message.Text = x.description;
                // The message switches to the error text color only while hasFatalError is set;
                // the title always uses the theme main color.
                message.SetTextColor((x.hasFatalError ? KnownColors.ErrorText : mainColor).ToAndroidColor());
            }).AddTo(SetupViewCleanable);

            viewModel.Completed.SubscribeWeakWithLogging(x =>
            {
                Close();
            }).AddTo(SetupViewCleanable);

            // The prompt is offered only when the view model prefers it and BiometricManager
            // reports success; otherwise the keypad is the only way in, and the prompt's negative
            // button returns to it.
            if (viewModel.IsBiometricLockPreferred())
            {
                var promptInfo = new BiometricPrompt.PromptInfo.Builder()
                    .SetTitle(GetString(Resource.String.commom_passcode_title))
                    .SetDescription(GetString(Resource.String.common_passcode_biometrics_description_android))
                    .SetNegativeButtonText(GetString(Resource.String.common_passcode_use_passcode))
                    .Build();

                if (BiometricManager.From(this).CanAuthenticate() == BiometricManager.BiometricSuccess)
                {
                    // Callbacks run on the main executor, so the view model is used on the UI
                    // thread.
                    var prompt = new BiometricPrompt(this, ContextCompat.GetMainExecutor(this), new BiometricPromptCallback(this));
                    prompt.Authenticate(promptInfo);
                }
            }
        }

        private void Close()
        {
            Finish();
            // 0 gives no enter animation to what is revealed, while this activity leaves with
            // dialog_slide_in_bottom_exit.
            OverridePendingTransition(0, Resource.Animation.dialog_slide_in_bottom_exit);
        }

        public override void OnBackPressed()
        {
            if (Arguments?.Mode != PasscodeInput.InputMode.Verify)
            {
                base.OnBackPressed();
            }
            else
            {
                // OverlayActivity は OverlayService が制御しているので BackPressedDispatcher による委譲が使えない為。
                ViewHelper.BackToHome(this);
            }
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Android digit key codes run from KEYCODE_0 = 7 to KEYCODE_9 = 16, so subtracting 7
            // maps them to 0 to 9; the 5 key (12) gives 5, and any other key falls outside that
            // range.
            var num = (int)keyCode - 7;

            // Delete is checked first and handled like a tap on the erase button, with focus moved
            // there.
            if (keyCode == Keycode.Del)
            {
                ViewModel.Erase();

                FindViewById<Button>(Resource.Id.keyButtonErase).RequestFocus();

                return true;
            }
            else if (0 <= num && num <= 9)
            {
                ViewModel.Enter(num);

                // Focus follows the key, so the matching on-screen button reflects the hardware
                // input.
                _keyButtons[num].RequestFocus();

                return true;
            }
            else
            {
                return base.OnKeyDown(keyCode, e);
            }
        }

        public override bool OnSupportNavigateUp()
        {
            // In Verify mode up navigation is refused, in line with the hidden toolbar; otherwise
            // it closes the same way as Close.
            if (Arguments?.Mode == PasscodeInput.InputMode.Verify)
            {
                return false;
            }
            else
            {
                Finish();
                OverridePendingTransition(0, Resource.Animation.dialog_slide_in_bottom_exit);

                return true;
            }
        }

        private void SetPlaceholderImage([IdRes] int imageViewResId, int placeNumber, bool hasInput)
        {
            var imageView = FindViewById<ImageView>(imageViewResId);

            var platformTheme = this.GetPlatformGarvivikTheme();
            // platformTheme is read on every call but used only on a cache miss, so a cached
            // drawable stays in use for the life of the activity.
            var drawable = _placeholderImageCache.GetOrAdd((placeNumber, hasInput), x =>
            {
                // Placeholder image names are consecutive from 18, two per place with the empty
                // state first; place 3 filled gives 18 + 2 * 2 + 1 = 23.
                var name = (ThemeImageResourceName)(18 + 2 * (x.placeNumber - 1) + (x.hasInput ? 1 : 0));
                var bitmap = platformTheme?.LoadImage(name);
                if (bitmap == null)
                {
                    // Without a themed bitmap the fallback drawable is used, and it is tinted
                    // below.
                    return GetDrawable(Resource.Drawable.garvivik_much_drawable_passcode_placeholder_fallback);
                }
                else
                {
                    return new BitmapDrawable(Resources, bitmap);
                }
            });
            var layoutParams = (GridLayout.LayoutParams)imageView.LayoutParameters;

            // Only theme images are bitmap drawables, so the type decides both the margin and
            // whether tinting is needed.
            if (drawable is BitmapDrawable)
            {
                layoutParams.LeftMargin = layoutParams.RightMargin = Resources.GetDimensionPixelSize(Resource.Dimension.much_passcode_placeholder_margin_theme_based);
            }
            else
            {
                var garvivikTheme = this.GetGarvivikTheme();
                var color = garvivikTheme.MainColor.ToAndroidColor();

                // The fallback is tinted with the theme main color when filled, and with the same
                // color at a tenth of its alpha when empty; an alpha of 255 becomes 25.
                imageView.ImageTintList = Android.Content.Res.ColorStateList.ValueOf(hasInput ? color : new Android.Graphics.Color(color.R, color.G, color.B, color.A / 10));
                layoutParams.LeftMargin = layoutParams.RightMargin = Resources.GetDimensionPixelSize(Resource.Dimension.much_passcode_placeholder_margin);
            }

            // Reassigning the changed layout params makes the view apply the new margins.
            imageView.LayoutParameters = layoutParams;
            imageView.SetImageDrawable(drawable);
        }

        /// <summary>
        /// Only success acts, by calling ForceEscape on the view model; failure and error just
        /// defer to the base class and leave the keypad in place.
        /// </summary>
        private class BiometricPromptCallback : BiometricPrompt.AuthenticationCallback
        {
            private PasscodeActivity _activity;

            public BiometricPromptCallback(PasscodeActivity activity)
            {
                _activity = activity;
            }

            public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
            {
                base.OnAuthenticationSucceeded(result);
                _activity.ViewModel.ForceEscape();
            }

            public override void OnAuthenticationFailed()
            {
                base.OnAuthenticationFailed();
            }

            public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
            {
                base.OnAuthenticationError(errorCode, errString);
            }
        }
    }
}
