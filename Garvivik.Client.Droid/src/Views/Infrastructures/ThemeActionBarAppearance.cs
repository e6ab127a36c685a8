/*
 * Styles an activity's toolbar from the current app theme and restyles it when the activity's
 * theme changes. SetToolbar registers the views. Apply, Apply(fragment) or ApplyPreserved then
 * resolves a theme and a background kind, applies them through UpdateActionBar and replaces the
 * theme subscription, which reuses the last applied kind. UpdateActionBar remembers the last theme
 * and kind, so an unchanged repeat skips the background work.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Google.Android.Material.AppBar;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Client.Themes;
using static AndroidX.AppCompat.App.ActionBar;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// テーマに沿ったアクションバーのスタイルを制御するクラスです。
    /// </summary>
    public class ThemeActionBarAppearance : IDisposable
    {
        private readonly AppCompatActivity _activity;
        /// <summary>
        /// Assigning a new subscription disposes the previous one, so repeated Apply calls keep at
        /// most one theme listener.
        /// </summary>
        private readonly SerialDisposable _themeListener = new SerialDisposable();

        private Toolbar _toolbar;
        private AppBarLayout _appBarLayout;
        /// <summary>
        /// The last theme and background kind actually applied; Kind stays null until the first
        /// UpdateActionBar.
        /// </summary>
        private (IGarvivikTheme Theme, ActionBarBackgroundKind? Kind) _currentAppearance;
        private bool _isFirstApply = true;

        /// <summary>
        /// <see cref="ThemeActionBarAppearance"/> の新しいインスタンスを生成します。
        /// </summary>
        /// <param name="activity">このクラスを生成するために使用する<see cref="AppCompatActivity"/>類のオブジェクト。</param>
        public ThemeActionBarAppearance(AppCompatActivity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// アプリケーションテーマに沿って変更するツールバーを登録します。
        /// </summary>
        /// <param name="toolbar">アプリケーションテーマに沿って変更するツールバー。</param>
        /// <param name="appBarLayout">ツールバーを格納しているアプリ内プリケーションバー。</param>
        public void SetToolbar(Toolbar toolbar, AppBarLayout appBarLayout = null)
        {
            _toolbar = toolbar;
            _appBarLayout = appBarLayout;
            // A newly set toolbar has not been styled yet, so the next update must run even if the
            // theme and kind equal the stored ones.
            _isFirstApply = true;
        }

        /// <summary>
        /// 現在のテーマを適用し、アプリケーションテーマが変更されたときの購読を開始します。
        /// </summary>
        public void Apply()
        {
            ApplyCore();
        }

        /// <summary>
        /// 現在のテーマを適用し、アプリケーションテーマが変更されたときの購読を開始します。
        /// </summary>
        /// <param name="fragment">適用対象となるフラグメント。 <see cref="IActionBarBackground"/> を実装する場合はその値が使用されます。</param>
        public void Apply(Fragment fragment)
        {
            var actionBarBackgroundKind = (fragment as IActionBarBackground)?.ActionBarBackground;

            ApplyCore(actionBarBackgroundKind);
        }

        /// <summary>
        /// 最後に適用したアクションバーの背景で現在のテーマを適用し、アプリケーションテーマが変更されたときの購読を開始します。
        /// </summary>
        public void ApplyPreserved()
        {
            // Before any update Kind is null, so ApplyCore falls back to the activity's kind or to
            // Default.
            ApplyCore(_currentAppearance.Kind);
        }

        private void ApplyCore(ActionBarBackgroundKind? actionBarBackgroundKind = null)
        {
            var currentActivity = _activity as GarvivikActivityBase;

            // The activity's own theme is used when the activity is a GarvivikActivityBase with a
            // value; otherwise the application theme is used.
            var garvivikTheme = currentActivity?.GarvivikTheme.Current.Value ?? GarvivikApplication.Current.Theme.Current;

            // This is a direct cast, so a theme without the platform interface throws
            // InvalidCastException.
            var platformTheme = (IPlatformGarvivikTheme)garvivikTheme;

            // Precedence is the explicit kind, then the activity's IActionBarBackground value,
            // then Default.
            ActionBarBackgroundKind kind = actionBarBackgroundKind ?? ((_activity as IActionBarBackground)?.ActionBarBackground ?? ActionBarBackgroundKind.Default);

            UpdateActionBar(platformTheme, kind);

            if(currentActivity != null)
            {
                _themeListener.Disposable = currentActivity.GarvivikTheme.Current.SkipLatestValueOnSubscribe().DistinctUntilChanged().Cast<IPlatformGarvivikTheme>().SubscribeWeakWithLogging(x =>
                {
                    // Uses the most recently applied kind; a null here would mean no update has
                    // happened yet and gives the enum's default value.
                    ActionBarBackgroundKind k = _currentAppearance.Kind ?? default;

                    UpdateActionBar(x, k);
                });
            }
        }

        /// <summary>
        /// アプリケーションテーマに沿ってメニュー内のアイコンの色を変更します。
        /// </summary>
        /// <param name="menu">値を変更するメニュー。</param>
        public void ApplyToMenu(IMenu menu)
        {
            var currentActivity = _activity as GarvivikActivityBase;

            var garvivikTheme = currentActivity?.GarvivikTheme.Current.Value ?? GarvivikApplication.Current.Theme.Current;

            var themeColor = garvivikTheme.NavigationBar.Foreground.ToAndroidColor();

            ThemeHelper.TintMenuIcon(menu, themeColor);
        }

        private void UpdateActionBar(IPlatformGarvivikTheme theme, ActionBarBackgroundKind actionBarBackground)
        {
            (_toolbar as GarvivikToolbar)?.ApplyThemeForeground(theme);

            // The foreground is reapplied on every call, but the background and menu work run only
            // on the first apply or when the theme or kind differs from the stored pair.
            if(_isFirstApply == false && _currentAppearance == (theme, actionBarBackground))
            {
                return; // 変更がないので更新しない。
            }

            _currentAppearance = (theme, actionBarBackground);

            (_toolbar as GarvivikToolbar)?.ApplyThemeBackground(theme, _appBarLayout, actionBarBackground);

            // Invalidating makes the options menu rebuild, so its icons can be tinted again for
            // the new theme.
            _activity.InvalidateOptionsMenu();

            _isFirstApply = false;
        }

        public void SystemUiVisibilityUpdated()
        {
            if(_toolbar != null)
            {
                // Asks Android to dispatch window insets to the toolbar again after the system UI
                // visibility changed.
                ViewCompat.RequestApplyInsets(_toolbar);
            }
        }

        public void Dispose()
        {
            // Ends the theme subscription and drops the view references.
            _themeListener.Dispose();

            _appBarLayout = null;
            _toolbar = null;
        }
    }
}
