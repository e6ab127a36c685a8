/*
 * A single operation that reloads the RecyclerView adapter it is given.
 */
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Components
{
    public interface IViewModelRecyclerViewAdapterReloadOperation
    {
        void Reload(RecyclerView.Adapter adapter);
    }
}
