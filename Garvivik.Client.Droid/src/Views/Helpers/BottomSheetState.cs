/*
 * Values 1 to 5 match the Material BottomSheetBehavior state constants.
 */
namespace Garvivik.Client.Droid.Views.Helpers
{
    public enum BottomSheetState
    {
        Dragging = 1,
        Settling = 2,
        Expanded = 3,
        Collapsed = 4,
        Hidden = 5,
    }
}
