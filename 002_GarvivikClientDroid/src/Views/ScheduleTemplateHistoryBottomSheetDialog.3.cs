using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views
{

    /// <summary>
    /// Android Scheduleテンプレート履歴一覧のダイアログ。
    /// </summary>
    public partial class ScheduleTemplateHistoryBottomSheetDialog : GarvivikBottomSheetDialogBase<ScheduleTemplateHistoryBottomSheetDialog.Args, ScheduleTemplateHistoryBottomSheetDialog.Result>
    {
        /// <summary>
        /// Adapter for the template history list. Being cleanable, it can release its resources
        /// when the dialog is torn down.
        /// </summary>
        private partial class Adapter : CleanableRecyclerViewAdapter
        {
        }
    }
}
