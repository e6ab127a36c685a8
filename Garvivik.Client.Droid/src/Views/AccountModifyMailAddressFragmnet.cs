/*
 * Declares the fragment for changing the account's mail address, bound to
 * AccountModifyMailAddressViewModel, whose navigation arguments require a mail address.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using ReactiveUI;
using Garvivik.Client.Droid.Views.Infrastructures;
using GoogleMaterial = Google.Android.Material;

namespace Garvivik.Client.Droid.Views;

public class AccountModifyMailAddressFragmnet : ViewModelFragmentBase<AccountModifyMailAddressFragmnet.Args, AccountModifyMailAddressViewModel>
{
  protected override Int32 LayoutResource => Resource.Layout.fragment_account_modify_mail_address;

  protected override Boolean RequireApplicationStarted => true;

  /// <summary>
  /// MailAddress is required, so callers must supply it when they build the argument object.
  /// </summary>
  public class Args : FragmentArgs<AccountModifyMailAddressFragmnet>
  {
    public required String MailAddress { get; init; }
  }
}
