/*
 * Main tab activity contract: action bar and appearance, selected tab position, toolbar overlay
 * clicks, persistent bottom sheet state, current content fragment, tab margin, and calls to show
 * or hide the bottom sheet.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Notifications;

namespace Garvivik.Client.Droid.Views
{
    public interface IMainTabActivity : IViewCaller
    {
        ActionBar? SupportActionBar { get; }
        Infrastructures.ThemeActionBarAppearance Appearance { get; }

        int ToolbarTabSelectedPosition { get; }
        /// <summary>
        /// Uses the fully qualified Unit type because System.Reactive is not imported here.
        /// </summary>
        IObservable<System.Reactive.Unit> ToolbarOverlayClicked { get; }
        IReadOnlyReactiveProperty<BottomSheetState> PersistentBottomSheetState { get; }

        IMainTabContentFragment? CurrentContent { get; }

        void OnContentResume(IMainTabContentFragment contentFragment);

        int GetTabTopMargin();

        /// <summary>
        /// Showing and hiding the bottom sheet both complete asynchronously with a bool.
        /// </summary>
        Task<bool> ShowPersistentBottomSheetAsync(IMainTabBottomSheetFragment fragment);
        Task<bool> HidePersistentBottomSheetAsync();
        void SetToolbarOverlay(Drawable drawable);
    }
}
