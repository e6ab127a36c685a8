/*
 * Declares the portrait activity for confirming the account mail address, bound to
 * AccountVerifyMailAddressViewModel, with a close toolbar, a result carrying cancel and restart
 * flags, and a private transition enum.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using ReactiveUI;
using static Android.Content.PM.ScreenOrientation;

namespace Garvivik.Client.Droid.Views;

[Activity(
  Label = "@string/view_miscellaneous_account_verify_mailaddress_confirm",
  WindowSoftInputMode = SoftInput.AdjustPan,
  ScreenOrientation = Portrait)]
[UsedImplicitly]
public partial class AccountVerifyMailAddressActivity : ViewModelActivityBase<AccountVerifyMailAddressActivity.Args, AccountVerifyMailAddressViewModel>
{
  public class Args : ActivityArgs<AccountVerifyMailAddressActivity>
  {
  }

  /// <summary>
  /// Unlike the re-input flow's result, these flags are settable and not required, so a result left
  /// unset reads as not canceled and no restart.
  /// </summary>
  public class AccountVerifyMailAddressResult : ViewResult
  {
    public Boolean IsCanceled { get; set; }

    public Boolean IsRestart { get; set; }
  }

  protected override Boolean RequireApplicationStarted => true;

  protected override Int32 LayoutResource => Resource.Layout.activity_account_verify_mailaddress;

  protected override ToolbarType ToolbarType => ToolbarType.Close;

  /// <summary>
  /// Enter and Back occupy separate bits and Init is zero, so the values can be combined and tested
  /// as flags.
  /// </summary>
  private enum TransitionType
  {
    Init  = 0,
    Enter = 1 << 0,
    Back  = 1 << 1
  }

  protected override void OnViewCreated()
  {
  }

  protected override void SetupView(AccountVerifyMailAddressViewModel viewModel)
  {
  }

  public override Boolean OnSupportNavigateUp()
  {
    this.OnBackPressedDispatcher.OnBackPressed();
    return false;
  }
}
