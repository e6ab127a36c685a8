/*
 * Tab layout that recolors its indicator and tab text from the platform theme whenever it becomes
 * visible. It chooses between the theme's main color and the navigation-bar foreground, depending
 * on whether it sits in an app bar and whether the theme has a background image.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Themes;
using Garvivik.Shared.Linq;
using System.Linq;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ThemeTabLayout")]
    public class ThemeTabLayout : TabLayout
    {
        public ThemeTabLayout(Context context) : base(context) { }
        public ThemeTabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ThemeTabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            if (visibility != ViewStates.Visible)
            {
                return;
            }

            IPlatformGarvivikTheme theme = ThemeHelper.GetPlatformGarvivikTheme(Context);
            // With no platform theme for this context, the tabs keep their current colors.
            if (theme == null)
            {
                return;
            }

            SetTabLayoutAppearance(theme);
        }

        /// <summary>
        /// Tabs inside an AppBarLayout, with no background image, sit on the plain bar color and so
        /// use the bar's foreground color. With an image, or outside any app bar, they use the main
        /// color.
        /// </summary>
        private void SetTabLayoutAppearance(IPlatformGarvivikTheme theme)
        {
            // アピアランスセット準備
            bool hasParentAppBar = Parent.Unfold(x => x?.Parent)
                .TakeWhile(x => x != null)
                .OfType<AppBarLayout>()
                .Any();

            bool hasImage = theme.LoadImage(ThemeImageResourceName.background) != null;

            Color mainColor = hasImage || !hasParentAppBar
                ? theme.MainColor.ToAndroidColor()
                : theme.NavigationBar.Foreground.ToAndroidColor();

            // セット
            SetSelectedTabIndicatorColor(mainColor);
            // Unselected tabs use the same color at alpha 102 of 255, about 40 percent; the
            // selected tab uses it opaque.
            SetTabTextColors(ColorUtils.SetAlphaComponent(mainColor, 102), mainColor);
        }
    }
}
