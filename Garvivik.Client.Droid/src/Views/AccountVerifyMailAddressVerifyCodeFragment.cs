/*
 * The code-entry step of the mail-address verification flow shares
 * AccountVerifyMailAddressViewModel with the confirm and modify-address steps. SetupView binds the
 * hint label to the view model's NewMailAddress, so the label is formatted again each time that
 * value changes. Args carries the target address and whether the user came here through the
 * modify-address step.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using ReactiveUI;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views;

public class AccountVerifyMailAddressVerifyCodeFragment : ViewModelFragmentBase<AccountVerifyMailAddressVerifyCodeFragment.Args, AccountVerifyMailAddressViewModel>
{
  protected override Boolean RequireApplicationStarted => true;

  protected override Int32 LayoutResource => Resource.Layout.fragment_account_verify_mailaddress_step_verificationcode;

  /// <summary>
  /// The hint shows NewMailAddress, not the current address.
  /// </summary>
  protected override void SetupView(AccountVerifyMailAddressViewModel viewModel, Android.Views.View view)
  {
    var hintText = view.FindViewById<TextView>(Resource.Id.AccountVerifyMailAddressHintText);

    // WhenAnyValue emits the current value on subscription, so the hint is filled at once; the
    // format string is the one the modify-address verification step also uses.
    hintText.SetReactiveText(
      viewModel.WhenAnyValue(m => m.NewMailAddress,
        m => this.GetString(Resource.String.view_miscellaneous_account_modify_mailaddress_label_verificationcode, m)));
  }

  public class Args : FragmentArgs<AccountVerifyMailAddressVerifyCodeFragment>
  {
    /// <summary>
    /// IsModifyAddress tells whether this code step was reached after editing the address.
    /// </summary>
    public required Boolean IsModifyAddress { get; init; }

    public required String NewMailAddress { get; init; }
  }
}
