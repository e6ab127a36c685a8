/*
 * Indeterminate progress bar tinted with the app theme's main colour. The theme is read again each
 * time the bar becomes visible, so the tint follows the current theme.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ThemeProgressBar")]
    public class ThemeProgressBar : ProgressBar
    {
        public ThemeProgressBar(Context context) : base(context)
        {
        }

        [UsedImplicitly]
        public ThemeProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ThemeProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            if (visibility != ViewStates.Visible)
                return;

            var theme = Context.GetGarvivikTheme();
            IndeterminateTintList = theme.MainColor.ToColorStateList();
            // Multiply combines the theme colour with the indeterminate drawable's own pixels
            // instead of replacing them.
            IndeterminateTintMode = PorterDuff.Mode.Multiply;
        }
    }
}
