/*
 * The address-editing step of the verification flow binds to the same
 * AccountVerifyMailAddressViewModel as the confirm and verify-code steps, and declares only its
 * layout, the startup requirement and its arguments.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using AndroidX.Fragment.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Google.Android.Material.Snackbar;

namespace Garvivik.Client.Droid.Views;

/// <summary>
/// The step where the address is edited begins with the proposed NewMailAddress.
/// </summary>
public class AccountVerifyMailAddressModifyAddressFragment : ViewModelFragmentBase<AccountVerifyMailAddressModifyAddressFragment.Args, AccountVerifyMailAddressViewModel>
{
  protected override Int32 LayoutResource => Resource.Layout.fragment_account_verify_mailaddress_step_modify_address;

  protected override Boolean RequireApplicationStarted => true;

  public class Args : FragmentArgs<AccountVerifyMailAddressModifyAddressFragment>
  {
    /// <summary>
    /// Required and init-only, so this step cannot be opened without an address to edit.
    /// </summary>
    public required String NewMailAddress { get; init; }
  }
}
