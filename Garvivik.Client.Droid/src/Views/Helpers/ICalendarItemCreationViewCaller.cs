/*
 * View caller that can also show stamp placement for a creation state, returning a bool
 * asynchronously.
 */
using System.Threading.Tasks;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public interface ICalendarItemCreationViewCaller : IViewCaller
    {
        Task<bool> ShowStampPlacement(StampPlacementViewModel.CreationState creationState);
    }
}
