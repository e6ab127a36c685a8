using System.Reactive.Disposables;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views;

public abstract partial class CalendarItemCellSingleChoiceItemsDialog<TParameter> : GarvivikDialogBase<CalendarItemCellSingleChoiceItemsDialog<TParameter>.Args, CalendarItemCellSingleChoiceItemsDialog<TParameter>.AnonymousResult>
{
	private partial class Adapter : CleanableRecyclerViewAdapter
	{
		private partial class ViewHolder : RecyclerViewViewHolder
		{
			public ViewHolder(ILifecycleOwner owner, ViewGroup parent)
				: base(owner, parent, 2131492903)
			{
				// Created before the views are found so a listener can be swapped in later; the
				// serial disposable drops the old one on each new assignment.
				SelectedIndexListener = new SerialDisposable();

				// Both ids are raw resource numbers, so they must match the layout passed to the
				// base call.
				Cell = ItemView.FindById<CalendarItemCell>(2131296407);
				RadioButton = ItemView.FindById<RadioButton>(Android.Resource.Id.SelectedIcon);
			}
		}
	}
}
