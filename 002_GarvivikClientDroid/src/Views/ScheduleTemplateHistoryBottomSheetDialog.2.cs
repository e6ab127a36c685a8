using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views;

public partial class ScheduleTemplateHistoryBottomSheetDialog : GarvivikBottomSheetDialogBase<ScheduleTemplateHistoryBottomSheetDialog.Args, ScheduleTemplateHistoryBottomSheetDialog.Result>
{
	/// <summary>
	/// Cleanable, so its history rows can be released when the dialog closes.
	/// </summary>
	private partial class Adapter : CleanableRecyclerViewAdapter
	{
	}
}
