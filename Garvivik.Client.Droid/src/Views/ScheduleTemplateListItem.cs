using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Java.Lang;

using ICharSequence = Java.Lang.ICharSequence;

namespace Garvivik.Client.Droid.Views {

    public class ScheduleTemplateListItem : DayDetailScheduleListItem {

        /// <summary>
        /// The new modifier hides the protected base property with a public read-only one returning
        /// the same view, so code outside the class hierarchy can reach it.
        /// </summary>
        public new View ContainerView => base.ContainerView;

        public new View ReorderArea => base.ReorderArea;

        public ScheduleTemplateListItem(Context context) : this(context, null) { }
        public ScheduleTemplateListItem(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.schedule_listitemStyle) { }
        public ScheduleTemplateListItem(Context context, IAttributeSet attrs, [AndroidX.Annotations.AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, Resource.Style.Garvivik_Widget_Schedule_ListItem) { }
        public ScheduleTemplateListItem(Context context, IAttributeSet attrs, [AndroidX.Annotations.AttrRes] int defStyleAttr, [AndroidX.Annotations.StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        /// <summary>
        /// Copies each view-model field into the row; SetAttributes runs last because it also
        /// overwrites Location.
        /// </summary>
        public void Bind(IScheduleTemplateListItem item) {
            Title = item.Title;
            // A null color gives a null tint list, clearing any earlier tint.
            IconTintList = item.Color?.ToColorStateList();
            // The color's presence picks the icon: the 24dp event icon with a color, the 64dp one
            // without.
            SetIconResource(item.Color.HasValue ? Resource.Drawable.ic_event_24dp : Resource.Drawable.ic_event_64dp);
            // The null-coalescing binds before the conditional, so a null IsAllday counts as not
            // all-day; an all-day item shows the localized all-day label here and an empty end
            // time below.
            StartsAt = item.IsAllday ?? false ? Context.GetString(Resource.String.schedule_item_allday) : (item.StartTime?.ToTimeString() ?? "");
            EndsAt = item.IsAllday ?? false ? "" : (item.EndTime?.ToTimeString() ?? "");
            Description = item.Comment;
            SetAttributes(item.HasReminder, item.Location);
        }
    }

}
