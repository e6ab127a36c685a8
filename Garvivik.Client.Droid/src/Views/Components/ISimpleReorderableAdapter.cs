/*
 * Single-item reordering between two non-null view holders, returning a bool to the caller.
 */
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views.Components
{
    public interface ISimpleReorderableAdapter
    {
        bool Reorder([NotNull] RecyclerView.ViewHolder from, [NotNull] RecyclerView.ViewHolder to);
    }
}
