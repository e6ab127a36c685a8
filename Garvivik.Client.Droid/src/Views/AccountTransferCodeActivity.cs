/*
 * Declares the portrait activity that shows an account transfer code, using the shared
 * EmptyViewModel so it keeps no view-model state of its own; its Args require an email address.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Google.Android.Material.Dialog;
using Google.Android.Material.TextField;
using ReactiveUI;

using static Android.Content.PM.ScreenOrientation;

namespace Garvivik.Client.Droid.Views;

using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Procedures;
using Garvivik.Shared;

[Activity(
  Label = "@string/view_miscellaneous_account_transfercode",
  WindowSoftInputMode = SoftInput.AdjustPan,
  ScreenOrientation = Portrait)]
public class AccountTransferCodeActivity : ViewModelActivityBase<AccountTransferCodeActivity.Args, EmptyViewModel>
{
  protected override Int32 LayoutResource => Resource.Layout.activity_transfer_code;

  protected override ToolbarType ToolbarType => ToolbarType.Back;

  protected override Boolean RequireApplicationStarted => true;

  protected override Boolean RequireReloadOnResumed => false;

  protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
  {
  }

  /// <summary>
  /// Returns the shared EmptyViewModel instance instead of creating one, so InitializeViewModel has
  /// nothing to set and does not use the email address in Args.
  /// </summary>
  protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
    EmptyViewModel.Instance;

  protected override void OnViewCreated()
  {
  }

  protected override void SetupView(EmptyViewModel viewModel)
  {
  }

  /// <summary>
  /// Routes the Up button to the back-pressed dispatcher, so it behaves like a back press;
  /// returning false tells the framework that Up navigation was not done here.
  /// </summary>
  public override Boolean OnSupportNavigateUp()
  {
    this.OnBackPressedDispatcher.OnBackPressed();
    return false;
  }

  /// <summary>
  /// EmailAddress is required, so the activity cannot be started without it.
  /// </summary>
  public class Args : ActivityArgs<AccountTransferCodeActivity>
  {
    public required String EmailAddress { get; init; }
  }
}
