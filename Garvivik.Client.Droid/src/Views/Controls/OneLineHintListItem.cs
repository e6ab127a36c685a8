/*
 * A one-line row variant that inflates its own layout and replaces both default color sets with a
 * single fixed color state list. Its title and icon therefore keep that color whatever the theme's
 * main color is.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using AndroidX.Annotations;
using Garvivik.Client.Themes;
using Color = Android.Graphics.Color;
using static Android.Resource;

namespace Garvivik.Client.Droid.Views.Controls
{
    [global::Android.Runtime.Register("jp/co/garvivik/views/controls/OneLineHintListItem")]
    public class OneLineHintListItem : OneLineListItem
    {
        [LayoutRes]
        protected override int LayoutResource => 2131492960;

        public OneLineHintListItem(Context context) : this(context, null) { }

        public OneLineHintListItem(Context context, IAttributeSet attrs) : this(context, attrs, 2130969209) { }

        public OneLineHintListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, 2131820805) { }

        public OneLineHintListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        /// <summary>
        /// The theme argument goes unused. The base constructor and each visible-again refresh call
        /// this, so the same list is applied every time and theme refreshes leave this row's colors
        /// alone.
        /// </summary>
        protected override ColorStateList CreateDefaultTitleColors(IGarvivikTheme theme)
        {
            return Context.GetColorStateList(2131099710);
        }

        protected override ColorStateList CreateDefaultIconTintList(IGarvivikTheme theme)
        {
            return Context.GetColorStateList(2131099710);
        }
    }
}
