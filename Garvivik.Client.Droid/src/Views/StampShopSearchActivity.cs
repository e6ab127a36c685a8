/*
 * Sets up a portrait-only stamp shop search screen on ViewModelActivityBase, typed by its own Args
 * and a StampShopSearchViewModel. Its members are overrides: the layout resource, toolbar type,
 * status bar settings, a required started application, and an observable that holds back user
 * interaction until the view model first reports a non-null State. Views are reached through
 * properties that call FindViewById on each read, and the result list's adapter is a nested class.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Reactive;
using ReactiveUI;

namespace Garvivik.Client.Droid.Views;

[Activity(
  ScreenOrientation = ScreenOrientation.Portrait)]
[UsedImplicitly]
public partial class StampShopSearchActivity
  : ViewModelActivityBase<StampShopSearchActivity.Args, StampShopSearchViewModel>
{
  /// <summary>
  /// Args adds no fields, so launching this screen carries nothing beyond what ActivityArgs
  /// provides.
  /// </summary>
  public class Args : ActivityArgs<StampShopSearchActivity>
  {
  }

  private IDisposable? _loadingIndicator;

  /// <summary>
  /// These properties look up the view on every access instead of caching it.
  /// </summary>
  private View SearchResultInitialFilter =>
    this.FindViewById<View>(Resource.Id.SearchResultInitialFilter);

  private View SearchErrorArea =>
    this.FindViewById<View>(Resource.Id.SearchErrorArea);

  private Button SearchRetryButton =>
    this.FindViewById<Button>(Resource.Id.SearchRetryButton);

  private RecyclerView SearchRecyclerView =>
    this.FindViewById<RecyclerView>(Resource.Id.SearchRecyclerView);

  private View SearchResultEmptyArea =>
    this.FindViewById<View>(Resource.Id.SearchResultEmptyArea);

  protected override Boolean RequireApplicationStarted => true;

  protected override Int32 LayoutResource => Resource.Layout.activity_stamp_shop_search;
  protected override ToolbarType ToolbarType => ToolbarType.Undefined;

  /// <summary>
  /// The initializer runs once per activity instance, and every read returns that same settings
  /// object.
  /// </summary>
  public override IStatusBarSettings StatusBarSettings { get; } =
    new StatusBarSettings
    (
      BackgroundColors.StatusBar,
      false
    );

  /// <summary>
  /// Interaction stays blocked until the view model publishes its first non-null State.
  /// </summary>
  protected override IObservable<Unit> BlockInteractionUntilObservable =>
    ViewModel.WhenAnyValue(m => m.State)
             .Where(x => x is not null)
             .Select(_ => Unit.Default);

  public override IThemeProvider GarvivikTheme { get; }
}
