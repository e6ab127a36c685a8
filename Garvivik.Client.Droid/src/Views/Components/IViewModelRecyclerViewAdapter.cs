/*
 * Adapter contract that exposes an IViewModel to its users.
 */
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views.Components
{
    public interface IViewModelRecyclerViewAdapter
    {
        IViewModel ViewModel { get; }
    }
}
