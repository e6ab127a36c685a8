/*
 * A fullscreen dialog that hosts web contents in the web-browser layout and also serves as an
 * advertisement container. The web contents are taken from the Args while the builder is
 * initialized. The container's resume and pause streams are the dialog's own OnResume and OnPause
 * events, reduced to Unit.
 */
using System;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using Com.Adgeneration.AdgSdk;
using Com.Adgeneration.AdgSdk.ADGViewClasses;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Advertisement;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Garvivik.Client.Droid.Views;

public class WebContentsFullscreenDialog : GarvivikFullscreenDialogBase<WebContentsFullscreenDialog.Args>, IAdvertisementContainer
{
    private WebContentsViewModel.IWebContents? _content;
    private readonly IWebContentsActionHandler _handler;
    private WebView? _webView;

    protected override int LayoutResource => Resource.Layout.activity_webbrowser;

    public override IThemeProvider GarvivikTheme => SimpleTheme.Widget;

    protected override ToolbarType ToolbarType => ToolbarType.Undefined;

    public override string? Title { get; }

    /// <summary>
    /// Select throws away the event payload, so ad code only learns that a resume happened.
    /// </summary>
    IObservable<Unit> IAdvertisementContainer.OnResumeAsObservable => OnResume.Select(a => Unit.Default);

    IObservable<Unit> IAdvertisementContainer.OnPauseAsObservable => OnPause.Select(a => Unit.Default);

    /// <summary>
    /// Implemented explicitly, so it is reachable only through IAdvertisementContainer.
    /// </summary>
    AdvertisementService? IAdvertisementContainer.AdvertisementService { get; set; }

    protected override void InitializeBuilder(Args args)
    {
        // Base initialization runs first, then the contents from the args are kept in _content.
        base.InitializeBuilder(args);
        _content = args.WebContents;
    }

    /// <summary>
    /// Any direct use of Args produces an obsolete warning at compile time.
    /// </summary>
    [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
    public class Args : FragmentArgs<WebContentsFullscreenDialog>
    {
        public required WebContentsViewModel.IWebContents WebContents { get; init; }
    }
}
