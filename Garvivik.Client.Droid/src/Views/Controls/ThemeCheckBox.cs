/*
 * Checkbox whose box is tinted with the app theme's main colour when checked and with a fixed
 * resource colour otherwise. The tint is rebuilt each time the view becomes visible, so it follows
 * the current theme.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ThemeCheckBox")]
    public class ThemeCheckBox : AppCompatCheckBox
    {
        public ThemeCheckBox(Context context) : this(context, null) { }

        /// <summary>
        /// Used when inflated from XML; it passes the theme checkbox style attribute as the default
        /// style.
        /// </summary>
        [UsedImplicitly]
        public ThemeCheckBox(Context context, IAttributeSet attrs) :
            this(context, attrs, Resource.Attribute.ThemeCheckBoxStyle) { }

        public ThemeCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        { }

        protected override void OnVisibilityChanged(Android.Views.View changedView, [GeneratedEnum] Android.Views.ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            // The tint is only rebuilt on becoming visible; other visibility changes keep the
            // current tint.
            if (visibility != Android.Views.ViewStates.Visible)
                return;

            var theme = Context.GetGarvivikTheme();
            var mainColor = theme.MainColor.ToAndroidColor();
            // State lists match their entries in order. The checked entry comes first, and the
            // empty state set matches every other state, so it has to stay last.
            CompoundDrawableTintList = new Android.Content.Res.ColorStateList(new[]
            {
                new[] { Android.Resource.Attribute.StateChecked },
                Array.Empty<int>(),
            }, new[]
            {
                (int) mainColor,
                ContextCompat.GetColor(Context, Resource.Color.FloatingLogo),
            });
        }
    }
}
