/*
 * A TwoLineListItem variant that changes only the inflated layout, to list_item_two_line_overline.
 * Its constructors chain to the four-argument base and fill in twoLineListItemStyle as the default
 * style attribute and Widget_AppCompat_TwoLineListItem as the default style resource.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Controls
{
    /// <summary>
    /// Register gives the class a fixed Java name, so XML layouts can refer to it by that name.
    /// </summary>
    [Register("jp/co/garvivik/views/controls/TwoLineOverlineListItem")]
    public class TwoLineOverlineListItem : TwoLineListItem
    {
        protected override Int32 LayoutResource => Resource.Layout.list_item_two_line_overline;

        public TwoLineOverlineListItem(Context context) : this(context, null)
        {
        }

        public TwoLineOverlineListItem(Context context, IAttributeSet? attrs) : this(context, attrs, Resource.Attribute.twoLineListItemStyle)
        {
        }

        public TwoLineOverlineListItem(Context context, IAttributeSet? attrs, [AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, Resource.Style.Widget_AppCompat_TwoLineListItem)
        {
        }

        public TwoLineOverlineListItem(Context context, IAttributeSet? attrs, [AttrRes] int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }
    }
}
