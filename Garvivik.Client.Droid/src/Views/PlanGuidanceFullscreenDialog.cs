/*
 * Backs a fullscreen plan-guidance dialog: it keeps the loaded commodity bundle and lookup tables
 * of plan commodities and billing platforms, derives a web endpoint from them, and exposes an
 * initialized flag that drives the progress indicator. Its Args select expired and modal modes,
 * and its Result returns a cancel flag together with the chosen plan commodity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Activity.Result;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.AppBar;
using Google.Android.Material.Color;
using Google.Android.Material.DatePicker;
using Google.Android.Material.TextField;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Procedures.Miscellaneous.PlanGuidance;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Lottie.Drawables;
using ReactiveUI;
using ReactiveUI.AndroidX;
using Activity = Android.App.Activity;

namespace Garvivik.Client.Droid.Views;

public class PlanGuidanceFullscreenDialog : GarvivikFullscreenDialogBase<PlanGuidanceFullscreenDialog.Args>
{
  private readonly IWebContentsActionHandler _handler;
  /// <summary>
  /// Nullable handles for the initial-load subscription and the purchase subscription.
  /// </summary>
  private          IDisposable?              _initialLoading;
  private          IDisposable?              _purchasing;
  private readonly Subject<Boolean>          _isInPurchasePlan;
  private          Android.Webkit.WebView?   _webView;
  /// <summary>
  /// Chooses which endpoint resource key the Endpoint property maps.
  /// </summary>
  private          Boolean                   _isModal;

  private OperationResult<PlanGuidanceBundle>?      _commodities;
  private Dictionary<PlanCommodityId, CommodityInfo>?  _planCommodities;
  private Dictionary<BillingPlatformId, BillingPlatformInfo>? _platforms;

  private readonly Garvivik.Client.Reactive.ReactiveProperty<Boolean> _commoditiesInitialized;

  protected override Int32 LayoutResource => Resource.Layout.fragment_plan_guidance_fullscreen_dialog;

  protected override ToolbarType ToolbarType => ToolbarType.Close;

  public override String Title =>
    this.GetString(Resource.String.fragment_plan_guidance_fullscreen_dialog_title);

  /// <summary>
  /// The modal case maps PlanGuidance.Endpoint and the non-modal case maps
  /// PlanGuidance.CloseableEndpoint; both dictionaries are null-forgiven, so they must be loaded
  /// before this is read or the append receives null.
  /// </summary>
  private String Endpoint =>
    this.ResourceMapper.Map(_isModal ? "PlanGuidance.Endpoint" : "PlanGuidance.CloseableEndpoint")
      .CreateInstance<ToSelectionArea>()
      .AppendToSelectionArea(_planCommodities!, _platforms!);

  /// <summary>
  /// Rebuilt on every read: each platform plan status becomes a PlanStatusInfo made of its tag and
  /// resource-map key, in the same order.
  /// </summary>
  private IReadOnlyList<PlanStatusInfo> PlanStatuses =>
    PlatformConstants.Current.PlanStatuses.Select(pc => new PlanStatusInfo(pc.Tag, pc.ResourceMapKey))
                     .ToArray();

  /// <summary>
  /// Passes the initialized flag through unchanged, so the indicator follows its current and later
  /// values.
  /// </summary>
  private IObservable<Boolean> ShouldShowProgressIndicator =>
    _commoditiesInitialized;

  /// <summary>
  /// Public only so it can be serialized; the Obsolete attribute flags any direct use.
  /// </summary>
  [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
  public class Args : FragmentArgs<PlanGuidanceFullscreenDialog>
  {
    public required Boolean IsExpired { get; init; }

    public required Boolean IsModal { get; init; }
  }

  public class Result : ViewResult
  {
    public required Boolean IsCanceled { get; init; }

    public required PlanCommodityId PlanCommodityId { get; init; }
  }
}
