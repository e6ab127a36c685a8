/*
 * Adds no behaviour to the day-detail schedule row; its four constructors mirror the base ones,
 * passing the same default style attribute and style resource, so it inflates the same layout with
 * the same look.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Garvivik.Client.Droid.Views {

    public class ScheduleHistoryListItem : DayDetailScheduleListItem {

        public ScheduleHistoryListItem(Context context) : this(context, null) { }
        public ScheduleHistoryListItem(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.schedule_listitemStyle) { }
        public ScheduleHistoryListItem(Context context, IAttributeSet attrs, [AndroidX.Annotations.AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, Resource.Style.Garvivik_Widget_Schedule_ListItem) { }
        public ScheduleHistoryListItem(Context context, IAttributeSet attrs, [AndroidX.Annotations.AttrRes] int defStyleAttr, [AndroidX.Annotations.StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
    }

}
