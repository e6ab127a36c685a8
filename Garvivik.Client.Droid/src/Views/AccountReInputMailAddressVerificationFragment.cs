/*
 * Shows the verification-code step of the mail-address re-input flow, binding its hint text to the
 * view model's MailAddress and calling Clear before instance state is saved.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using ReactiveUI;
using Garvivik.Client.Droid.Views.Infrastructures;
using static Android.Views.View;

namespace Garvivik.Client.Droid.Views;

public class AccountReInputMailAddressVerificationFragment : ViewModelFragmentBase<AccountReInputMailAddressVerificationFragment.Args, AccountReInputMailAddressViewModel>
{
  protected override Int32 LayoutResource => Resource.Layout.fragment_account_re_input_mailaddress_step_mailaddress_verificationcode;

  protected override Boolean RequireApplicationStarted => true;

  protected override void SetupView(AccountReInputMailAddressViewModel viewModel, Android.Views.View view)
  {
    var hintText = view.FindViewById<TextView>(Resource.Id.AccountReInputMailAddressVerificationHintText);

    // Reuses the modify flow's label resource; each MailAddress value, starting with the current
    // one, is formatted into it as the argument.
    hintText.SetReactiveText(
      viewModel.WhenAnyValue(m => m.MailAddress,
        m => this.GetString(Resource.String.view_miscellaneous_account_modify_mailaddress_label_verificationcode, m)));
  }

  /// <summary>
  /// Unlike the modify flow's verification fragment, which leaves this empty, this step calls Clear
  /// before its state is saved.
  /// </summary>
  protected override void PrepareSaveInstanceState() => this.Clear();

  public class Args : FragmentArgs<AccountReInputMailAddressVerificationFragment>
  {
    public required String MailAddress { get; init; }
  }
}
