namespace Garvivik.Client.Droid.Views
{
    public partial class CalendarItemSourceVisibilitySelectionFragment : CalendarItemSourceListFragmentBase<CalendarItemSourceVisibilitySelectionFragment.Args, ViewModels.CalendarItemSourceVisibilitySelectionViewModel>
    {
        /// <summary>
        /// Adapter for the visibility selection list. Unlike the list fragment, it does not support
        /// reordering.
        /// </summary>
        private class Adapter : AdapterBase
        {
        }
    }
}
