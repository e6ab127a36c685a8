/*
 * A text input that re-reads the app theme whenever it becomes visible. It sets the selection
 * highlight color and a background tint built from the theme's main color, the focused state and
 * gray700.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ThemeEditText")]
    public class ThemeEditText : TextInputEditText
    {
        public ThemeEditText(Context context) : base(context)
        {
        }

        public ThemeEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ThemeEditText(Context context,
            IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            // Hidden or gone transitions skip theming, and the last applied colors stay.
            if (visibility != ViewStates.Visible)
                return;

            // theme
            var garvivikTheme = Context.GetGarvivikTheme();

            SetHighlightColor(garvivikTheme.GetHighlightBackgroundColor());
            // Reapplied on every show, so a theme changed while the view was hidden takes effect
            // once it is visible again.
            BackgroundTintList = garvivikTheme.MainColor.ToColorStateList(
                Android.Resource.Attribute.StateFocused,
                ContextCompat.GetColor(Context, Resource.Color.wb_gray700));
        }
    }
}
