/*
 * Toolbar base that sits under the status bar and takes its colors from the active theme. Its
 * constructor installs a window-insets listener that turns the top system inset into top padding.
 * When it is attached to a window, it finds the enclosing app bar and hands both views to the
 * activity's appearance object, which then reapplies its preserved state. ApplyThemeBackground and
 * ApplyThemeForeground then paint the bar and tint its icons and text for a given theme.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Graphics;
using AndroidX.Core.View;
using Google.Android.Material.AppBar;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Themes;
using Garvivik.Shared.Linq;
using System.Linq;

namespace Garvivik.Client.Droid.Views.Controls
{
    public abstract class GarvivikToolbar : Toolbar
    {
        protected GarvivikToolbar(Context context) : this(context, null) { }
        /// <summary>
        /// The attribute-set constructor, used when inflating from XML, passes the toolbarStyle
        /// theme attribute as the default style.
        /// </summary>
        [UsedImplicitly]
        protected GarvivikToolbar(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.toolbarStyle) { }
        protected GarvivikToolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            // A Gone toolbar passes the insets on untouched. A visible one pads its top by the
            // status-bar inset and returns insets with that top value set to zero, so later views
            // do not pad for it again. Example: a top inset of 72 px gives top padding 72, and the
            // forwarded insets become (left, 0, right, bottom).
            ViewCompat.SetOnApplyWindowInsetsListener(this, new DelegateApplyWindowInsetsListener((view, insets) =>
            {
                if (view.Visibility == ViewStates.Gone)
                {
                    return insets;
                }

                view.SetPadding(0, insets.SystemWindowInsetTop, 0, 0);
                return new WindowInsetsCompat.Builder(insets)
                    .SetSystemWindowInsets(Insets.Of(insets.SystemWindowInsetLeft, 0, insets.SystemWindowInsetRight, insets.SystemWindowInsetBottom))
                    .Build();
            }));
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Looks through the ancestors reached through Parent, stopping at the first null, for
            // the nearest AppBarLayout. parentAppBar is null when there is none.
            AppBarLayout parentAppBar = Parent.Unfold(x => x?.Parent)
                .TakeWhile(x => x != null)
                .OfType<AppBarLayout>()
                .FirstOrDefault();
            // If the context does not lead to a Garvivik activity, or that activity has no
            // appearance, nothing is themed here.
            var activity = ThemeHelper.GetGarvivikActivity(Context);
            ThemeActionBarAppearance appearance = activity?.Appearance;
            // SetToolbar comes before ApplyPreserved, so the preserved appearance is applied to
            // this toolbar and its app bar.
            appearance?.SetToolbar(this, parentAppBar);
            appearance?.ApplyPreserved();
        }

        /// <summary>
        /// Layers the chosen background image above the navigation-bar color. The app bar, if any,
        /// is set to white when the theme has a background image and to the bar color otherwise.
        /// </summary>
        public virtual void ApplyThemeBackground(IPlatformGarvivikTheme theme, AppBarLayout appBarLayout, ActionBarBackgroundKind actionBarBackground)
        {
            bool hasImage = theme.LoadImage(ThemeImageResourceName.background) != null;
            var color = new ColorDrawable(theme.NavigationBar.Background.ToAndroidColor());
            Drawable imageDrawable = GetActionBarBackgroundImage(theme, actionBarBackground);
            var layers = new LayerDrawable(new Drawable[] { color, imageDrawable });
            if (appBarLayout != null)
            {
                appBarLayout.SetBackgroundColor(hasImage ? Color.White : theme.NavigationBar.Background.ToAndroidColor());
            }
            Background = layers;
        }

        public virtual void ApplyThemeForeground(IPlatformGarvivikTheme theme)
        {
            Color foregroundColor = theme.NavigationBar.Foreground.ToAndroidColor();
            // BlendModeColorFilter exists only from API 29, so older devices use the PorterDuff
            // overload with the same SrcAtop mode. Both paint the icon's opaque pixels in the
            // foreground color.
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                var colorFilter = new BlendModeColorFilter(foregroundColor, BlendMode.SrcAtop);
                NavigationIcon?.SetColorFilter(colorFilter);
                OverflowIcon?.SetColorFilter(colorFilter);
            }
            else
            {
                NavigationIcon?.SetColorFilter(foregroundColor, PorterDuff.Mode.SrcAtop);
                OverflowIcon?.SetColorFilter(foregroundColor, PorterDuff.Mode.SrcAtop);
            }
            SetTitleTextColor(foregroundColor);
            SetSubtitleTextColor(foregroundColor);
        }

        /// <summary>
        /// Calendar screens get their own navigation drawable; every other kind uses the general
        /// one.
        /// </summary>
        private Drawable GetActionBarBackgroundImage(IPlatformGarvivikTheme theme, ActionBarBackgroundKind actionBarBackground)
        {
            if (actionBarBackground == ActionBarBackgroundKind.Calendar)
            {
                return ThemeHelper.GetCalendarNavigationDrawable(theme);
            }
            else
            {
                return ThemeHelper.GetNavigationDrawable(theme);
            }
        }
    }
}
