/*
 * Shows a transparent popup telling the user their plan changed, with the title, message and image
 * picked from the `PopupType` passed in `Args`. Tapping the close button or the bottom background
 * calls `Close`. If the theme-expired preference flag is set, `Close` clears it and shows
 * `ThemeExpiredDialog`, and the dialog's result finishes the activity. Otherwise `Close` finishes
 * right away. `Finish` is overridden so the popup closes without an exit animation.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using MessagePack;
using Nito.AsyncEx;

namespace Garvivik.Client.Droid.Views
{
  /// <summary>
  /// `ScreenOrientation.Behind` makes the popup take the orientation of the activity beneath it,
  /// which suits the transparent-background theme.
  /// </summary>
  [Activity(
    Label = "",
    Theme = "@style/AppTheme.NoActionBar.TransparentBack",
    ScreenOrientation = ScreenOrientation.Behind)]
  [UsedImplicitly]
  public class PlanChangedPopupActivity : ViewModelActivityBase<PlanChangedPopupActivity.Args, EmptyViewModel>
  {
    [MessagePackObject]
    public class Args : ActivityArgs<PlanChangedPopupActivity>
    {
      /// <summary>
      /// Serialized under MessagePack key 1. If it is never set, it stays 0, which matches no
      /// member and falls to the default branch in `OnViewCreated`.
      /// </summary>
      [Key(1)] public PopupType Type { get; set; }
    }

    public enum PopupType
    {
      /// <summary>
      /// Numbering starts at 1, so a zero value is never a valid popup type.
      /// </summary>
      PlanUpgraded = 1,
      PlanDowngraded,
      SmartPassAuthenticated
    }

    protected override bool RequireApplicationStarted => true;
    protected override bool RequireReloadOnResumed => false;
    protected override int LayoutResource => Resource.Layout.Activity_UpdatePlan;
    protected override ToolbarType ToolbarType => ToolbarType.Undefined;

    public PlanChangedPopupActivity()
    {
      // Finishing here, when the dialog's result arrives, is the last step of the `Close` → dialog
      // → `Finish` chain.
      RegisterOnViewResult<ThemeExpiredDialog.Result>(_ => Finish());
    }

    protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
      => EmptyViewModel.Instance;

    protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
    {
    }

    protected override void OnViewCreated()
    {
      // Null `Arguments`, `PlanDowngraded` and any unknown value all take the default branch,
      // which shows the terminate/downgrade text and the quit image.
      switch (Arguments?.Type)
      {
        case PopupType.PlanUpgraded:
          FindViewById<TextView>(Resource.Id.text_title).Text = GetString(Resource.String.lbl_planChangedCongrats);
          FindViewById<TextView>(Resource.Id.text_message).Text =
            GetString(Resource.String.lbl_planChanged_upgraded);
          FindViewById<ImageView>(Resource.Id.image_decoration)
            .SetImageResource(Resource.Mipmap.update_plan_upgraded);
          break;
        case PopupType.SmartPassAuthenticated:
          // SmartPass uses the thank-you title but shares the upgraded image.
          FindViewById<TextView>(Resource.Id.text_title).Text = GetString(Resource.String.lbl_planChangedThankYou);
          FindViewById<TextView>(Resource.Id.text_message).Text =
            GetString(Resource.String.lbl_planChanged_smartpass);
          FindViewById<ImageView>(Resource.Id.image_decoration)
            .SetImageResource(Resource.Mipmap.update_plan_upgraded);
          break;
        default:
          FindViewById<TextView>(Resource.Id.text_title).Text = GetString(Resource.String.lbl_planChangedCongrats);
          FindViewById<TextView>(Resource.Id.text_message).Text =
            GetString(Resource.String.lbl_planChanged_terminate_or_downgraded);
          FindViewById<ImageView>(Resource.Id.image_decoration)
            .SetImageResource(Resource.Mipmap.update_plan_quit);
          break;
      }
      
      // The background and the close button both route to `Close`, so either one ends the popup
      // the same way.
      FindViewById<View>(Resource.Id.background_bottom).ClickAsViewAction(this, Close);
      FindViewById<Button>(Resource.Id.button_close).ClickAsViewAction(this, Close);
    }

    protected override void SetupView(EmptyViewModel viewModel)
    {
    }

    private void Close()
    {
      // `== true` treats a missing or false flag the same way, and both finish the popup directly.
      if (GarvivikApplication.Current.PreferencesStorage.GetBoolean(PreferencesStorage.Key.ThemeExpiredNotification) == true)
      {
        // The flag is removed before the dialog is shown, so the dialog appears at most once; the
        // next `Close` finishes.
        GarvivikApplication.Current.PreferencesStorage.Remove(PreferencesStorage.Key.ThemeExpiredNotification);
        // With the background gone, it no longer receives taps that would call `Close` again while
        // the dialog is up.
        FindViewById<View>(Resource.Id.background_bottom).Visibility = ViewStates.Gone;
        // The dialog task is not awaited; the activity finishes only when the `Result` registered
        // in the constructor comes back.
        ThemeExpiredDialog.Create(this).ShowAsync(this).Forget();
      }
      else
      {
        Finish();
      }
    }

    public override void Finish()
    {
      base.Finish();
      // Passing 0 for both animations removes the transition after `base.Finish`, matching the
      // popup's transparent style.
      OverridePendingTransition(0, 0);
    }

    /// <summary>
    /// A cancelable dialog with a single OK button; its `Result` type is the key that the
    /// activity's `RegisterOnViewResult` listens for.
    /// </summary>
    public class ThemeExpiredDialog : OkOnlyDialog
    {
      public static ThemeExpiredDialog Create(Android.Content.Context context)
        => Create<ThemeExpiredDialog, Result>(
          context.GetString(Resource.String.lbl_theme_expiry_title),
          context.GetString(Resource.String.lbl_theme_expiry_content),
          context.GetString(Resource.String.lbl_ok),
          cancelable: true);
      
      public class Result : AnonymousResult
      {
      }
    }
  }
}
