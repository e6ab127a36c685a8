using Android.App;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Infrastructures;
using static Android.Content.PM.ScreenOrientation;

namespace Garvivik.Client.Droid.Views
{

    [Activity(Label = "@string/view_calendar_item_source_selection", ScreenOrientation = Portrait)]
    public partial class CalendarItemSourceSelectionActivity : ListViewActivityBase<CalendarItemSourceSelectionActivity.Args, ViewModels.CalendarItemSourceSelectionViewModel>
    {
        /// <summary>
        /// Groups the view holders for each kind of list item in this selection screen.
        /// </summary>
        private static class ListViewItemViewHolder
        {
            /// <summary>
            /// Binds a calendar item source entry to its list item view.
            /// </summary>
            public class CalendarItemSourceListItem : ListViewItemViewHolder<Views.CalendarItemSourceListItem, ListViewItem.CalendarItemSourceListItem>
            {
            }
            /// <summary>
            /// Binds an icon-and-text entry to a one-line list item.
            /// </summary>
            public class IconText : ListViewItemViewHolder<OneLineListItem, ListViewItem.IconText>
            {
            }
        }
    }
}
