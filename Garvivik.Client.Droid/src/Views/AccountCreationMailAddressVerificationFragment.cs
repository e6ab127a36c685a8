/*
 * Declares the mail-address verification step of account creation as a fragment bound to
 * AccountCreationViewModel; its Args carry the address and password entered earlier, and the class
 * fixes the expected verification code length.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using ReactiveUI;

namespace Garvivik.Client.Droid.Views;

public class AccountCreationMailAddressVerificationFragment : ViewModelFragmentBase<AccountCreationMailAddressVerificationFragment.Args, AccountCreationViewModel>
{
  protected override Boolean RequireApplicationStarted => true;

  protected override Int32 LayoutResource => Resource.Layout.fragment_account_creation_step_verification;

  /// <summary>
  /// Both properties are required, so these arguments cannot be built without the mail address and
  /// the password.
  /// </summary>
  public class Args : FragmentArgs<AccountCreationMailAddressVerificationFragment>
  {
    public required String MailAddress { get; init; }

    public required String Password { get; init; }
  }

  private const Int32 _verificationCodeLength = 6;
}
