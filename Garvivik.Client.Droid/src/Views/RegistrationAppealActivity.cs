/*
 * Declares the portrait registration-appeal activity with a close toolbar, bound to the shared
 * EmptyViewModel and taking no arguments, so its view-model hooks do nothing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.Views;

[Activity(
  Label = "@string/view_introduction_registration_appeal",
  ScreenOrientation = ScreenOrientation.Portrait)]
[UsedImplicitly]
public partial class RegistrationAppealActivity : ViewModelActivityBase<RegistrationAppealActivity.Args, EmptyViewModel>
{
  /// <summary>
  /// Has no members, because navigating to this screen needs no data.
  /// </summary>
  public class Args : ActivityArgs<RegistrationAppealActivity>
  {
  }

  protected override Boolean RequireApplicationStarted => true;

  protected override Int32 LayoutResource => Resource.Layout.activity_registration_appeal;

  protected override ToolbarType ToolbarType => ToolbarType.Close;

  public override IThemeProvider GarvivikTheme
    { get; }

  /// <summary>
  /// Reuses EmptyViewModel.Instance, which is why InitializeViewModel and SetupView have nothing to
  /// bind.
  /// </summary>
  protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
    EmptyViewModel.Instance;

  protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
  {
  }

  protected override void SetupView(EmptyViewModel viewModel)
  {
  }

  /// <summary>
  /// Nothing is looked up in this screen's layout, so there is nothing to set up.
  /// </summary>
  protected override void OnViewCreated()
  {
  }
}
