/*
 * Declares a fragment showing transfer-code detail, bound to the shared EmptyViewModel, with a
 * required transfer code in its arguments.
 */
using System;

using Android.Views;
using AndroidX.AppCompat.Widget;
using ReactiveUI;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
  public class AccountTransferCodeDetailFragment : ViewModelFragmentBase<AccountTransferCodeDetailFragment.Args, EmptyViewModel>
  {
    protected override Int32 LayoutResource => Resource.Layout.fragment_transfer_code_detail;

    protected override Boolean RequireApplicationStarted => true;

    protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
    {
    }

    /// <summary>
    /// Hands back the single shared EmptyViewModel, so initialization and view setup have nothing
    /// to do.
    /// </summary>
    protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
      EmptyViewModel.Instance;

    protected override void SetupView(EmptyViewModel viewModel, View view)
    {
    }

    /// <summary>
    /// TransferCode must be supplied when the arguments are built.
    /// </summary>
    public class Args : FragmentArgs<AccountTransferCodeDetailFragment>
    {
      public required String TransferCode { get; init; }
    }
  }
}
