/*
 * Declares a portrait-only Android screen with a back toolbar for choosing where a calendar item
 * comes from, plus the types it exchanges with callers. Args carries the starting calendar type, a
 * calendar or external calendar id, an optional label and two display flags in. Result carries the
 * chosen type, id and optional label definition id back out. The nested row models describe list
 * entries, either selectable source rows or icon-plus-caption rows, and each exposes reactive
 * visibility and enabled state.
 */
using System;
using Android.App;
using Android.Content.PM;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_calendar_item_source_selection", ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class CalendarItemSourceSelectionActivity : ListViewActivityBase<CalendarItemSourceSelectionActivity.Args, CalendarItemSourceSelectionViewModel>
    {
        /// <summary>
        /// Set to true so the base class treats this screen as needing a started application.
        /// </summary>
        protected override Boolean RequireApplicationStarted => true;
        protected override ToolbarType ToolbarType => ToolbarType.Back;
        protected override Int32 LayoutResource { get; }

        #region Android固有
        /// <summary>
        /// Integer keys taken from the view holder types' hash codes, computed once per activity
        /// instance rather than on each lookup.
        /// </summary>
        private readonly Int32 _calendarItemSourceListItemHash = typeof(ListViewItemViewHolder.CalendarItemSourceListItem).GetHashCode();
        private readonly Int32 _IconTextHash = typeof(ListViewItemViewHolder.IconText).GetHashCode();

        private static class ListViewItem
        {
            /// <summary>
            /// Row for one source: visibility and enabled state stay live through reactive
            /// properties, while Source and IsSelected are fixed at construction, so a new
            /// selection means building a new item.
            /// </summary>
            public class CalendarItemSourceListItem : IListViewItem
            {
                private readonly Action _onClick;

                public CalendarItemSourceListItem(IReadOnlyReactiveProperty<bool> isVisible, IReadOnlyReactiveProperty<bool> enabled, ICalendarItemSource source, bool isSelected, Action onClick)
                {
                    IsVisible = isVisible;
                    Enabled = enabled;
                    Source = source;
                    IsSelected = isSelected;
                    _onClick = onClick;
                }
                /// <summary>
                /// Fixed for every instance: always clickable, never drawn with a divider.
                /// </summary>
                bool IListViewItem.IsClickable => true;
                bool IListViewItem.HasDivider => false;
                Int32 IListViewItem.ViewType { get; }

                public IReadOnlyReactiveProperty<bool> IsVisible { get; }
                public IReadOnlyReactiveProperty<bool> Enabled { get; }
                public ICalendarItemSource Source { get; }
                public bool IsSelected { get; }
            }

            /// <summary>
            /// Row showing an icon and a caption, both Android resource ids as their annotations
            /// mark, with its own divider and bottom-margin flags.
            /// </summary>
            public class IconText : IListViewItem
            {
                private readonly Action _onClick;

                bool IListViewItem.IsClickable => true;
                Int32 IListViewItem.ViewType { get; }

                public bool HasDivider { get; }
                public IReadOnlyReactiveProperty<Boolean> IsVisible { get; }
                public IReadOnlyReactiveProperty<Boolean> Enabled { get; }

                [AndroidX.Annotations.DrawableRes]
                public Int32 Icon { get; }
                [AndroidX.Annotations.StringRes]
                public Int32 Caption { get; }
                public Boolean IsNeedBottomMargin { get; }
            }
        }
        #endregion

        public class Args : ActivityArgs<CalendarItemSourceSelectionActivity>
        {
            public CalendarType CalendarType { get; set; }
            /// <summary>
            /// When false, the caller signals that the calendar type passed in should stay as it
            /// is.
            /// </summary>
            public bool CanChangeCalendarType { get; set; }
            public AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> CalendarId { get; set; }
            public ClientCalendarLabelDefinitionId? LabelId { get; set; }
            public bool IsCurrentItemSourceVisible { get; set; }
        }

        public class Result : ViewResult
        {
            public CalendarType Type { get; set; }
            public AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> CalendarId { get; set; }
            public ClientCalendarLabelDefinitionId? CalendarLabelDefinitionId { get; set; }
        }
    }
}
