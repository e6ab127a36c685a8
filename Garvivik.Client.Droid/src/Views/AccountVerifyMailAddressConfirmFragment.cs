/*
 * The confirm step of the mail-address verification flow shares AccountVerifyMailAddressViewModel
 * with the modify-address and verify-code fragments.
 */
using System;
using System.Reactive.Linq;

using Android.Widget;
using ReactiveUI;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
  public partial class AccountVerifyMailAddressConfirmFragment : ViewModelFragmentBase<AccountVerifyMailAddressConfirmFragment.Args, AccountVerifyMailAddressViewModel>
  {
    /// <summary>
    /// Carries no properties, so opening this step passes it no data.
    /// </summary>
    public class Args : FragmentArgs<AccountVerifyMailAddressConfirmFragment>
    {
    }

    protected override Boolean RequireApplicationStarted => true;

    protected override Int32 LayoutResource => Resource.Layout.fragment_account_verify_mailaddress_step_confirm;
  }
}
