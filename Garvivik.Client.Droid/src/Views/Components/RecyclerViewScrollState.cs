/*
 * Scroll states in the same order as RecyclerView's constants: idle 0, dragging 1, settling 2.
 */
namespace Garvivik.Client.Droid.Views.Components
{
    public enum RecyclerViewScrollState
    {
        Idle,
        Dragging,
        Settling,
    }
}
