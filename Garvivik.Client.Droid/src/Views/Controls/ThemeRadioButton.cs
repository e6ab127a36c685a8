/*
 * Radio button that re-tints its check mark from the theme's main color each time it becomes
 * visible, so a theme change shows the next time it is displayed.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Themes;
using System;
using Object = Java.Lang.Object;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ThemeRadioButton")]
    public class ThemeRadioButton : Android.Widget.RadioButton
    {
        public ThemeRadioButton(Context context) : base(context) { }
        [UsedImplicitly]
        public ThemeRadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ThemeRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        /// <summary>
        /// Android also calls this when an ancestor's visibility changes, so showing a parent view
        /// reapplies the tint too. Any non-visible state returns early.
        /// </summary>
        protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            if (visibility != ViewStates.Visible)
            {
                return;
            }

            IGarvivikTheme theme = ThemeHelper.GetGarvivikTheme(Context);
            // The tint is keyed on the checked state, with sky blue passed as the second color.
            ButtonTintList = theme.MainColor.ToColorStateList(Android.Resource.Attribute.StateChecked, ContextCompat.GetColor(Context, Resource.Color.colorGarvivikSkyBlue));
        }
    }
}
