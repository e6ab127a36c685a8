/*
 * Holds how a calendar item source is shown: whether it is visible, its optional color and
 * position, and whether the color is applied. A color is kept only when applyColor is true.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class CalendarItemSourceSettings
    {
        public bool IsVisible { get; }
        public Color? Color { get; }
        public int? Position { get; }

        public bool ApplyColor { get; }

        public CalendarItemSourceSettings(CalendarSetItemData data, CalendarSetItemPositionData positionData, bool applyColor = false)
        {
            // Missing data means the source is visible and has no color, and missing positionData
            // leaves Position null.
            IsVisible = data?.IsVisible ?? true;
            Color = applyColor ? data?.Color : null;
            Position = positionData?.Position;
            ApplyColor = applyColor;
        }

        public CalendarItemSourceSettings(bool isVisible, Color? color, int? position, bool applyColor)
        {
            IsVisible = isVisible;
            // With applyColor false, Color is null even when a color is passed in.
            Color = applyColor ? color : null;
            Position = position;
            ApplyColor = applyColor;
        }
    }
}
