/*
 * Base class for widget settings activities. It starts the view model with the widget id and kind
 * from the activity args and tints the opacity seek bar with the theme's main color. It keeps the
 * seek bar and its percentage label in step with the view model in both directions. Settings are
 * flushed on every pause, and back navigation moves the task to the back and finishes the
 * activity.
 */
using System;
using Android.App;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Dialog;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Garvivik.Client.Droid.Views;

public abstract class WidgetSettingsBase<TActivity, TActivityArgs, TViewModel, TSettingsProvider> : ViewModelActivityBase<TActivityArgs, TViewModel>
    where TActivity : Activity
    where TActivityArgs : WidgetSettingsBaseArgs<TActivity>
    where TViewModel : WidgetSettingsBaseViewModel<TSettingsProvider>
    where TSettingsProvider : IWidgetSettingsProvider, new()
{
    protected override bool RequireApplicationStarted => true;
    protected override ToolbarType ToolbarType => ToolbarType.Close;

    protected WidgetSettingsBase()
    {
        // Registered in the constructor, so settings are flushed on every pause no matter how the
        // view is set up later.
        OnPauseAsObservable
            .SubscribeWeakWithLogging(args => ViewModel.FlushSettings())
            .AddTo(LifetimeCleanable);
    }

    protected override void InitializeViewModel(TViewModel viewModel, TActivityArgs args)
    {
        // WidgetId and WidgetKind are non-nullable, so the throw only fires when args itself is
        // null; initialization then runs without being awaited.
        viewModel.InitializeAsync(
            args?.WidgetId ?? throw new ArgumentNullException(nameof(args.WidgetId)),
            args?.WidgetKind ?? throw new ArgumentNullException(nameof(args.WidgetKind))
        ).Forget();
    }

    protected override void OnViewCreated()
    {
        var seekbar = FindViewById<SeekBar?>(Resource.Id.widget_settings_opacity_seekbar)!;
        // One color list is applied to the progress, background and thumb, so all three share the
        // theme's main color.
        var color = Android.Content.Res.ColorStateList.ValueOf(GarvivikApplication.Current.Theme.Current.MainColor.ToAndroidColor());
        seekbar.ProgressTintList = color;
        seekbar.ProgressBackgroundTintList = color;
        seekbar.ThumbTintList = color;
    }

    private SeekBar OpacitySeekbar => FindViewById<SeekBar>(Resource.Id.widget_settings_opacity_seekbar)!;
    private TextView OpacityTextView => FindViewById<TextView>(Resource.Id.widget_settings_opacity_text)!;

    protected override void SetupView(TViewModel viewModel)
    {
        // Each value pushed by the view model updates both the seek bar and the label; for
        // example, 40 shows "40%".
        viewModel.OpacitySeekbar
            .Subscribe(x =>
            {
                OpacitySeekbar.Progress = x;
                OpacityTextView.Text = $"{x}%";
            })
            .AddTo(LifetimeCleanable);
        // User moves go back through SetOpacity. Setting Progress above also raises
        // ProgressChanged when the value changes, so a pushed value is echoed back to SetOpacity.
        Observable.FromEventPattern<EventHandler<SeekBar.ProgressChangedEventArgs>, SeekBar.ProgressChangedEventArgs>(
            h => OpacitySeekbar.ProgressChanged += h,
            h => OpacitySeekbar.ProgressChanged -= h
        ).Subscribe(x => viewModel.SetOpacity(x.EventArgs.Progress))
        .AddTo(LifetimeCleanable);

        SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
        SupportActionBar?.SetHomeAsUpIndicator(Resource.Drawable.ic_close);
    }

    public override bool OnSupportNavigateUp()
    {
        OnBackPressedDispatcher.OnBackPressed();
        // Returns false after dispatching back, leaving the navigation to the back-press handling.
        return false;
    }

    public override void OnBackPressed()
        {
            // Moves the task behind other tasks, then finishes the activity without calling the
            // base back handling.
            MoveTaskToBack(true);
            Finish();
        }
}

public abstract class WidgetSettingsBaseArgs<TActivity> : ActivityArgs<TActivity>
    where TActivity : Activity
{
    /// <summary>
    /// Read by InitializeViewModel, together with WidgetKind, to start the view model.
    /// </summary>
    public int WidgetId { get; set; }
    public Garvivik.Shared.WidgetKind WidgetKind { get; set; }
}
