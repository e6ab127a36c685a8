using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views
{

    public partial class CalendarItemSourceListFragment : CalendarItemSourceListFragmentBase<CalendarItemSourceListFragment.Args, CalendarItemSourceListViewModel>
    {
        /// <summary>
        /// Adapter that lets the user reorder calendar item sources through
        /// ISimpleReorderableAdapter.
        /// </summary>
        private class Adapter : AdapterBase, ISimpleReorderableAdapter
        {
        }
    }
}
