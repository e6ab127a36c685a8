/*
 * Creation fragment exposing its target view model and an async close that checks data first.
 */
using System.Threading.Tasks;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    public interface ICalendarItemCreationFragment
    {
        ICalendarItemCreationTargetViewModel ViewModel { get; }

        Task CloseWithDataCheckAsync();
    }
}
