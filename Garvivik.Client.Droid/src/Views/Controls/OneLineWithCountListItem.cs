/*
 * Extends the basic row with a second text view for a count, whose text, visibility and color are
 * exposed through pass-through members. The layout override must still contain the icon and title
 * views that the base constructor looks up.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Infrastructures;
using Attribute = Android.Resource.Attribute;
using Color = Android.Graphics.Color;
using Style = Android.Resource.Style;

namespace Garvivik.Client.Droid.Views.Controls
{
    [global::Android.Runtime.Register ("jp/co/garvivik/views/controls/OneLineWithCountListItem")]
    public class OneLineWithCountListItem : OneLineListItem
    {
        [LayoutRes]
        protected override int LayoutResource => 2131492962;

        protected TextView CountTextView { get; }

        /// <summary>
        /// Reads as an empty string when the view holds no text.
        /// </summary>
        public string CountText
        {
            get => CountTextView.Text ?? "";
            set => CountTextView.Text = value;
        }

        public ViewStates CountTextVisibility
        {
            get => CountTextView.Visibility;
            set => CountTextView.Visibility = value;
        }

        public OneLineWithCountListItem(Context context) : this(context, null) { }

        public OneLineWithCountListItem(Context context, IAttributeSet attrs) : this(context, attrs, 2130969209) { }

        public OneLineWithCountListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, 2131820805) { }

        public OneLineWithCountListItem(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            // Found by the framework text2 ID after the base constructor has inflated the layout
            // chosen by the LayoutResource override.
            CountTextView = this.FindById<TextView>(Android.Resource.Id.Text2);
        }

        public void SetCountText([StringRes] int resId)
        {
            CountTextView.SetText(resId);
        }

        /// <summary>
        /// Sets one color for every state of the count text, replacing any color state list it had.
        /// </summary>
        public void SeCountTextColor(Color color)
        {
            CountTextView.SetTextColor(color);
        }
    }
}
