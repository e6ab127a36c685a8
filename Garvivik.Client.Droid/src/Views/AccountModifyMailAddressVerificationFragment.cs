/*
 * Shows the verification-code step of the mail-address change, binding a hint text to the view
 * model's MailAddress so the label follows the address the view model holds.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using ReactiveUI;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views;

public class AccountModifyMailAddressVerificationFragment : ViewModelFragmentBase<AccountModifyMailAddressVerificationFragment.Args, AccountModifyMailAddressViewModel>
{
  protected override Int32 LayoutResource => Resource.Layout.fragment_account_modify_mail_address_step_verificationcode;

  protected override Boolean RequireApplicationStarted => true;

  protected override void SetupView(AccountModifyMailAddressViewModel viewModel, View view)
  {
    var hintText = view.FindViewById<TextView>(Resource.Id.AccountModifyMailAddressVerificationHintText);

    // WhenAnyValue emits the current MailAddress and then each change; in the selector, m is the
    // address string, and it fills the format argument of the label resource.
    hintText.SetReactiveText
    (
      viewModel.WhenAnyValue(
        m => m.MailAddress,
        m => this.GetString(Resource.String.view_miscellaneous_account_modify_mailaddress_label_verificationcode, m)
      )
    );
  }

  /// <summary>
  /// Left empty, so nothing extra is done before instance state is saved.
  /// </summary>
  protected override void PrepareSaveInstanceState()
  {
  }

  public class Args : FragmentArgs<AccountModifyMailAddressVerificationFragment>
  {
    public required String MailAddress { get; init; }
  }
}
