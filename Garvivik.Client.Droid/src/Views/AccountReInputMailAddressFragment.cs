/*
 * Declares the mail-address entry step of the re-input flow as a fragment bound to
 * AccountReInputMailAddressViewModel.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using ReactiveUI;

namespace Garvivik.Client.Droid.Views;

public class AccountReInputMailAddressFragment : ViewModelFragmentBase<AccountReInputMailAddressFragment.Args, AccountReInputMailAddressViewModel>
{
  /// <summary>
  /// Layout for the address entry step; the verification step of this flow uses its own layout.
  /// </summary>
  protected override Int32 LayoutResource => Resource.Layout.fragment_account_re_input_mailaddress_step_mailaddress;

  protected override Boolean RequireApplicationStarted => true;

  /// <summary>
  /// The mail address is required when the step's arguments are created.
  /// </summary>
  public class Args : FragmentArgs<AccountReInputMailAddressFragment>
  {
    public required String MailAddress { get; init; }
  }
}
