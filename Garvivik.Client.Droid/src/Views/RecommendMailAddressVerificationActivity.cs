/*
 * Declares the portrait activity that recommends verifying the mail address, using the shared
 * EmptyViewModel, an undefined toolbar type and an optional recommendation interval in its
 * arguments; a private helper returns the user to the home screen.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.AppBar;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Shared;
using ReactiveUI;

namespace Garvivik.Client.Droid.Views;

[Activity(Label = "@string/message_introduction_recommend_mail_address_verification_title", ScreenOrientation = ScreenOrientation.Portrait)]
[UsedImplicitly]
public class RecommendMailAddressVerificationActivity : ViewModelActivityBase<RecommendMailAddressVerificationActivity.Args, EmptyViewModel>
{
  public override IThemeProvider GarvivikTheme
    { get; }

  protected override Boolean RequireApplicationStarted => true;

  protected override Int32 LayoutResource => Resource.Layout.activity_recommend_mail_address_verification;

  protected override ToolbarType ToolbarType => ToolbarType.Undefined;

  /// <summary>
  /// Treats Up like a back press through the dispatcher and returns false, as the account screens
  /// in this folder do.
  /// </summary>
  public override Boolean OnSupportNavigateUp()
  {
    this.OnBackPressedDispatcher.OnBackPressed();
    return false;
  }

  /// <summary>
  /// Delegates to ViewHelper.BackToHome with this activity as the source.
  /// </summary>
  private void ToHome() =>
    ViewHelper.BackToHome(this);

  /// <summary>
  /// No per-screen view model is created, so InitializeViewModel and SetupView stay empty.
  /// </summary>
  protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
    EmptyViewModel.Instance;

  protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
  {
  }

  protected override void SetupView(EmptyViewModel viewModel)
  {
  }

  /// <summary>
  /// Nothing is looked up in this screen's layout, so there is nothing to set up.
  /// </summary>
  protected override void OnViewCreated()
  {
  }

  public class Args : ActivityArgs<RecommendMailAddressVerificationActivity>
  {
    /// <summary>
    /// Nullable and settable, so arguments may be built without an interval.
    /// </summary>
    public TimeSpan? RecommendationInterval { get; set; }
  }
}
