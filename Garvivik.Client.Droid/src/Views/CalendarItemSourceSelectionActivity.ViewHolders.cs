/*
 * Declares the view holders for the source-selection list. Each one pairs a view type with a list
 * item type through the generic base class and adds no members of its own.
 */
using Android.App;
using Android.Content.PM;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Controls;

namespace Garvivik.Client.Droid.Views;

public partial class CalendarItemSourceSelectionActivity : ListViewActivityBase<CalendarItemSourceSelectionActivity.Args, CalendarItemSourceSelectionViewModel>
{
	private static class ListViewItemViewHolder
	{
		/// <summary>
		/// Source list items are bound to a view of the same name.
		/// </summary>
		public class CalendarItemSourceListItem : ListViewItemViewHolder<Views.CalendarItemSourceListItem, ListViewItem.CalendarItemSourceListItem>
		{
		}

		/// <summary>
		/// Icon-and-text items are shown with a OneLineListItem view.
		/// </summary>
		public class IconText : ListViewItemViewHolder<OneLineListItem, ListViewItem.IconText>
		{
		}
	}
}
