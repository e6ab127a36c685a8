/*
 * Hosts the flow for re-entering the account mail address in a portrait activity with a close
 * toolbar; its result type reports whether the flow was canceled or has to restart.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using JetBrains.Annotations;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using static Android.Content.PM.ScreenOrientation;

namespace Garvivik.Client.Droid.Views;

[Activity(
  Label = "@string/view_miscellaneous_account_re_input_mailaddress",
  WindowSoftInputMode = SoftInput.AdjustPan,
  ScreenOrientation = Portrait)]
[UsedImplicitly]
public partial class AccountReInputMailAddressActivity : ViewModelActivityBase<AccountReInputMailAddressActivity.Args, AccountReInputMailAddressViewModel>
{
  public class Args : ActivityArgs<AccountReInputMailAddressActivity>
  {
  }

  /// <summary>
  /// Both flags are required init properties, so every result must state the cancel and restart
  /// values explicitly.
  /// </summary>
  public class AccountReInputMailAddressResult : ViewResult
  {
    public required Boolean IsCanceled { get; init; }

    public required Boolean IsRestart { get; init; }
  }

  protected override Boolean RequireApplicationStarted => true;

  protected override Int32 LayoutResource => Resource.Layout.activity_account_re_input_mailaddress;

  protected override ToolbarType ToolbarType => ToolbarType.Close;

  protected override void OnViewCreated()
  {
  }

  protected override void SetupView(AccountReInputMailAddressViewModel viewModel)
  {
  }

  /// <summary>
  /// Sends the toolbar's Up press through the back-pressed dispatcher so registered back callbacks
  /// handle it, and returns false to report that Up navigation itself was not carried out here.
  /// </summary>
  public override Boolean OnSupportNavigateUp()
  {
    this.OnBackPressedDispatcher.OnBackPressed();
    return false;
  }
}
