/*
 * A switch whose thumb and track tints are rebuilt from the theme's control color each time it
 * becomes visible. Fixed gray shades cover the disabled and unchecked states.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ThemeSwitch")]
    public class ThemeSwitch : AndroidX.AppCompat.Widget.SwitchCompat
    {
        public ThemeSwitch(Context context) : this(context, null)
        {
        }

        [UsedImplicitly]
        public ThemeSwitch(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.switchStyle)
        {
        }

        public ThemeSwitch(Context context,
            IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            if (visibility != ViewStates.Visible)
                return;

            // theme
            var garvivikTheme = Context.GetGarvivikTheme();
            var accentColor = garvivikTheme.ControlColor.Background.ToAndroidColor();
            // Alpha 0x7F is 127 of 255, about half opacity, so the checked track is a translucent
            // accent.
            var accentColorA20 = ColorUtils.SetAlphaComponent(accentColor, 0x7F);

            ThumbTintList = CreateColorStateList(
                KnownColors.LightGray.ToAndroidColor(),
                KnownColors.Gray.ToAndroidColor(),
                accentColor);

            TrackTintList = CreateColorStateList(
                KnownColors.DarkGray.ToAndroidColor(),
                KnownColors.LightBlack.ToAndroidColor(),
                accentColorA20);
        }

        /// <summary>
        /// ColorStateList uses the first row whose states all match, so order matters: disabled
        /// first, then enabled and neither activated nor checked, then activated, then checked. An
        /// enabled, checked, not activated switch fails rows two and three and takes tint from row
        /// four.
        /// </summary>
        private static ColorStateList CreateColorStateList(int disabled, int normal, int tint)
        {
            var states = new[]
            {
                new[] {-Android.Resource.Attribute.StateEnabled},
                new[]
                    {Android.Resource.Attribute.StateEnabled, -Android.Resource.Attribute.StateActivated, -Android.Resource.Attribute.StateChecked},
                new[] {Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StateActivated},
                new[] {Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StateChecked}
            };

            // Colors line up with the state rows by index, and activated and checked both map to
            // tint.
            return new ColorStateList(states, new[] {disabled, normal, tint, tint});
        }
    }
}
