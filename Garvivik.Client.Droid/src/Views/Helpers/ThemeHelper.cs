/*
 * Builds Android drawables, color lists and status-bar flags from a Garvivik theme, and finds the
 * theme or activity behind a Context. The theme helpers load named bitmaps through LoadImage and
 * wrap them. Tab icons become selected and unselected StateListDrawables, footer images tile
 * horizontally, and navigation bars are painted by the private NavigationDrawable, which
 * bottom-aligns up to four bitmaps. When the theme lacks an image, LoadImage yields null; most
 * bitmap helpers then return null, and NavigationDrawable skips that layer. The Context lookups
 * walk ContextWrapper chains recursively and fall back to the application-wide theme.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Runtime;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using AndroidX.Core.View;
using AndroidX.Preference;
using Java.Lang;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Debug = System.Diagnostics.Debug;
using View = Android.Views.View;
using Application = Android.App.Application;
using Color = Android.Graphics.Color;
using Class = Java.Lang.Class;
using Drawable = Android.Graphics.Drawables.Drawable;
using R = Garvivik.Client.Droid.Resource;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class ThemeHelper
    {
        /// <summary>
        /// Paints a theme's bar decoration bottom-aligned: a background tiled across the full
        /// width, then optional right, left and centered foreground images in that order, so later
        /// images cover earlier ones where they overlap.
        /// </summary>
        private class NavigationDrawable : Drawable
        {
            /// <summary>
            /// Any of the four bitmaps may be null; Draw tests each one and skips missing layers.
            /// </summary>
            private readonly Bitmap _background;

            private readonly Bitmap _foregroundLeft;
            private readonly Bitmap _foregroundRight;
            private readonly Bitmap _foregroundCenter;

            public NavigationDrawable(Bitmap background, Bitmap foregroundLeft, Bitmap foregroundRight, Bitmap foregroundCenter)
            {
                this._background = background;
                this._foregroundLeft = foregroundLeft;
                this._foregroundRight = foregroundRight;
                this._foregroundCenter = foregroundCenter;
            }

            public override void Draw(Canvas canvas)
            {
                var paint = new Paint();

                if (this._background != null)
                {
                    var background = this._background;

                    // Tiles the background left to right, stepping by its width scaled to the
                    // canvas density; the last tile may overhang the right edge and is clipped
                    // there. Each tile's top is placed so its bottom touches the canvas bottom.
                    for (var x = 0; x < canvas.Width; x += background.GetScaledWidth(canvas))
                    {
                        canvas.DrawBitmap(background, x, canvas.Height - background.GetScaledHeight(canvas), paint);
                    }
                }

                if (this._foregroundRight != null)
                {
                    var foreground = this._foregroundRight;
                    canvas.DrawBitmap(foreground
                        , canvas.Width - foreground.GetScaledWidth(canvas)
                        , canvas.Height - foreground.GetScaledHeight(canvas)
                        , paint);
                }

                if (this._foregroundLeft != null)
                {
                    var foreground = this._foregroundLeft;
                    canvas.DrawBitmap(foreground
                        , 0
                        , canvas.Height - foreground.GetScaledHeight(canvas)
                        , paint);
                }

                if (this._foregroundCenter != null)
                {
                    var foreground = this._foregroundCenter;
                    // Centers horizontally with float division; for example, a canvas 1080 px wide
                    // and an image 300 px wide give x = 390.
                    var x = (canvas.Width - foreground.GetScaledWidth(canvas)) / 2f;
                    canvas.DrawBitmap(foreground
                        , x
                        , canvas.Height - foreground.GetScaledHeight(canvas)
                        , paint);
                }
            }

            public override void SetAlpha(int alpha)
            {
            }

            public override void SetColorFilter(ColorFilter colorFilter)
            {
            }

            public override int Opacity => 0xFF;
        }

        /// <summary>
        /// Standard navigation bar: background plus left and right decoration, with no centered
        /// image.
        /// </summary>
        public static Drawable GetNavigationDrawable(this IPlatformGarvivikTheme theme)
        {
            return new NavigationDrawable(
                background: theme.LoadImage(ThemeImageResourceName.background)
                , foregroundLeft: theme.LoadImage(ThemeImageResourceName.navbar_foreground_left)
                , foregroundRight: theme.LoadImage(ThemeImageResourceName.navbar_foreground_right)
                , foregroundCenter: null
            );
        }

        /// <summary>
        /// The calendar variant uses its own four images, including a centered one.
        /// </summary>
        public static Drawable GetCalendarNavigationDrawable(this IPlatformGarvivikTheme theme)
        {
            return new NavigationDrawable(
                background: theme.LoadImage(ThemeImageResourceName.calendar_background)
                , foregroundLeft: theme.LoadImage(ThemeImageResourceName.calendar_foreground_left)
                , foregroundRight: theme.LoadImage(ThemeImageResourceName.calendar_foreground_right)
                , foregroundCenter: theme.LoadImage(ThemeImageResourceName.calendar_foreground_center)
            );
        }

        private static Bitmap GetTabImage(this IPlatformGarvivikTheme theme, MainTabContentKind tabName, bool active)
        {
            // Maps each tab kind and its active flag to an on or off image name; any kind outside
            // the four handled ones throws ArgumentOutOfRangeException.
            static ThemeImageResourceName GetResourceName(MainTabContentKind n, bool a)
            {
                switch (n)
                {
                    case MainTabContentKind.Calendar:
                    {
                        return a
                            ? ThemeImageResourceName.tab_calendar_on
                            : ThemeImageResourceName.tab_calendar_off;
                    }

                    case MainTabContentKind.ToDo:
                    {
                        return a
                            ? ThemeImageResourceName.tab_todo_on
                            : ThemeImageResourceName.tab_todo_off;
                    }

                    case MainTabContentKind.DiaryNote:
                    {
                        return a
                            ? ThemeImageResourceName.tab_note_on
                            : ThemeImageResourceName.tab_note_off;
                    }

                    case MainTabContentKind.Miscellaneous:
                    {
                        return a
                            ? ThemeImageResourceName.tab_other_on
                            : ThemeImageResourceName.tab_other_off;
                    }

                    default:
                        throw new ArgumentOutOfRangeException(nameof(n));
                }
            }

            return theme.LoadImage(GetResourceName(tabName, active));
        }

        /// <summary>
        /// Returns null when the theme has no image for this tab and state; otherwise the bitmap is
        /// drawn centered at its own size rather than stretched to the drawable bounds.
        /// </summary>
        public static BitmapDrawable GetTabDrawable(this IPlatformGarvivikTheme theme, Context context, MainTabContentKind tabName, bool active)
        {
            var bitmap = GetTabImage(theme, tabName, active);

            return bitmap == null
                ? null
                : new BitmapDrawable(context.Resources, bitmap)
                {
                    Gravity = GravityFlags.Center
                };
        }

        public static StateListDrawable GetTabDrawable(this IPlatformGarvivikTheme theme, Context context, MainTabContentKind tabName)
        {
            // StateListDrawable uses the first entry whose state set matches, so the selected
            // entry must be added before the empty set, which matches every state; reversing them
            // would always show the inactive image.
            var drawable = new StateListDrawable();
            drawable.AddState(new[] { Android.Resource.Attribute.StateSelected }, GetTabDrawable(theme, context, tabName, true));
            drawable.AddState(Array.Empty<int>(), GetTabDrawable(theme, context, tabName, false));
            return drawable;
        }

        public static ColorStateList GetTabTextColorStateList(this IPlatformGarvivikTheme theme)
        {
            // Same ordering rule as the tab drawables: the selected state comes first, and the
            // empty state set is the catch-all for inactive tabs.
            return new ColorStateList(
                new[] { new[] { Android.Resource.Attribute.StateSelected }, Array.Empty<int>() },
                new[] { (int)theme.TabBar.Active.ToAndroidColor(), (int)theme.TabBar.Inactive.ToAndroidColor() });
        }

        public static BitmapDrawable GetCenterButtonDrawable(this IPlatformGarvivikTheme theme, Context context)
        {
            var bitmap = theme.LoadImage(ThemeImageResourceName.tab_create);

            return bitmap == null
                ? null
                : new BitmapDrawable(context.Resources, bitmap)
                {
                    Gravity = GravityFlags.Center
                };
        }

        public static BitmapDrawable GetFooterDrawable(this IPlatformGarvivikTheme theme, Context context)
        {
            // Only the X tile mode is set, so the footer image repeats horizontally and is not
            // repeated vertically.
            var bitmap = theme.LoadImage(ThemeImageResourceName.footer_background);
            if (bitmap == null)
            {
                return null;
            }

            var drawable = new BitmapDrawable(context.Resources, bitmap)
            {
                TileModeX = Shader.TileMode.Repeat
            };

            return drawable;
        }

        public static async Task<BitmapDrawable> GetFooterDrawableWithLazyContextAsync(this IPlatformGarvivikTheme theme, Func<Task<Context>> contextResolver)
        {
            // The bitmap is loaded first so the context resolver is awaited only when there is an
            // image to wrap; a missing image returns null without resolving a context.
            var bitmap = theme.LoadImage(ThemeImageResourceName.footer_background);
            if (bitmap == null)
            {
                return null;
            }

            var context = await contextResolver.Invoke();

            var drawable = new BitmapDrawable(context.Resources, bitmap)
            {
                TileModeX = Shader.TileMode.Repeat
            };

            return drawable;
        }

        public static Color GetHighlightBackgroundColor(this IGarvivikTheme theme)
        {
            // Keeps the theme's main RGB and replaces its alpha with 0x2F (47 of 255); for
            // example, main color 0xFF336699 becomes 0x2F336699.
            return new Color(ColorUtils.SetAlphaComponent(theme.MainColor.ToInt32(), 0x2F));
        }

        public static int GetTabTopMargin(this IGarvivikTheme theme, Context context)
        {
            // Difference in pixels between the theme's tab bar height and the layout's
            // tabBarHeight dimension, positive when the themed bar is taller; a theme height
            // converting to 140 px against a 112 px dimension yields 28.
            return (int)theme.TabBar.Height.DipToPixels() - context.Resources.GetDimensionPixelOffset(Resource.Dimension.tabBarHeight);
        }

        /// <summary>
        /// 指定されたテーマのステータスバーの照度に合わせて見やすい色になるように flags を調整します。
        /// </summary>
        public static SystemUiFlags GetStatusBarStyle(this IGarvivikTheme theme, SystemUiFlags flags)
        {
            // Only the LightStatusBar bit changes and all other bits in flags pass through. When
            // StatusBarColor.IsHigh() is true the bit is cleared; otherwise it is set.
            if (theme.StatusBarColor.IsHigh())
            {
                return flags & ~SystemUiFlags.LightStatusBar;
            }

            return flags | SystemUiFlags.LightStatusBar;
        }

        public static GarvivikActivityBase GetGarvivikActivity(this Context context)
        {
            // Unwraps ContextWrapper chains recursively until a GarvivikActivityBase is found. It
            // returns null when the chain ends without one.
            return context is GarvivikActivityBase activity
                ? activity
                : context is ContextWrapper wrapper && wrapper.BaseContext is Context baseContext
                    ? baseContext.GetGarvivikActivity()
                    : null;
        }

        public static IPlatformGarvivikTheme GetPlatformGarvivikTheme(this Context context)
        {
            // Tries the activity's current theme, then the wrapped base context, then the
            // application theme. A theme that is not an IPlatformGarvivikTheme falls through to
            // the next source.
            return (context as GarvivikActivityBase)?.GarvivikTheme.Current.Value as IPlatformGarvivikTheme
                ?? (context is ContextWrapper wrapper && wrapper.BaseContext is Context baseContext
                    ? baseContext.GetPlatformGarvivikTheme()
                    : null)
                ?? GarvivikApplication.Current.Theme.Current as IPlatformGarvivikTheme;
        }

        /// <summary>
        /// Unlike GetPlatformGarvivikTheme, this returns an activity's current theme even when it
        /// is not a platform theme.
        /// </summary>
        public static IGarvivikTheme GetGarvivikTheme(this Context context)
        {
            // The base-context branch goes through GetPlatformGarvivikTheme, so there it only
            // finds platform themes before falling back to the application theme.
            return (context as GarvivikActivityBase)?.GarvivikTheme.Current.Value
                ?? (context is ContextWrapper wrapper && wrapper.BaseContext is Context baseContext ? baseContext.GetPlatformGarvivikTheme() : null)
                ?? GarvivikApplication.Current.Theme.Current;
        }

        public static void TintMenuIcon(IMenu menu, Color color)
        {
            // Only top-level items are visited; items inside submenus are not tinted.
            for (var i = 0; i < menu.Size(); i++)
            {
                var item = menu.GetItem(i);
                if (item?.Icon is not null)
                {
                    // Mutate gives this item its own drawable state, so the tint does not spread
                    // to other users of the same icon resource.
                    var tintedIcon = item.Icon.Mutate();
                    tintedIcon.SetTint(color);
                    item.SetIcon(tintedIcon);
                }
            }
        }

        /// <summary>
        /// 指定された丸みの全角が強い四角形の描画リソースを生成します。
        /// </summary>
        public static Drawable CreateRoundRectDrawable(float radius, Color color)
        {
            // RoundRectShape takes eight radii, an x and a y value for each of the four corners,
            // so repeating radius eight times rounds every corner evenly; null inset and inner
            // radii give a solid filled shape.
            return new ShapeDrawable(new RoundRectShape(Enumerable.Repeat(radius, 8).ToArray(), null, null))
            {
                Paint = { Color = color }
            };
        }
    }
}
