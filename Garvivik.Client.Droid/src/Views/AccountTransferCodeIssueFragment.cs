/*
 * A screen step bound to AccountTransferCodeIssueFragmentViewModel; it declares only its layout,
 * the startup requirement and one required email address argument.
 */
using System;
using System.Reactive;

using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.TextField;
using JetBrains.Annotations;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using ReactiveUI;
using Garvivik.Client.Droid.Infrastructures;
using System.Reactive.Linq;

namespace Garvivik.Client.Droid.Views
{
  /// <summary>
  /// Issues a transfer code for the mail address given in its args.
  /// </summary>
  public class AccountTransferCodeIssueFragment
    : ViewModelFragmentBase<AccountTransferCodeIssueFragment.Args, AccountTransferCodeIssueFragmentViewModel>
  {
    protected override Int32 LayoutResource => Resource.Layout.fragment_transfer_code_issue;

    protected override Boolean RequireApplicationStarted => true;

    public class Args : FragmentArgs<AccountTransferCodeIssueFragment>
    {
      /// <summary>
      /// The required modifier makes the compiler reject any Args initializer that leaves the
      /// address out, and init keeps it fixed after construction.
      /// </summary>
      public required String EmailAddress { get; init; }
    }
  }
}
