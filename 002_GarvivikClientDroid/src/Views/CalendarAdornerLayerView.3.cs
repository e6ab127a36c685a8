using System.Diagnostics;

namespace Garvivik.Client.Droid.Views
{

    /// <summary>
    /// カレンダーアドーナー用の描画クラス。
    /// </summary>
    [DebuggerDisplay("Name: {_layerName}")]
    public sealed class CalendarAdornerLayerView : Android.Widget.FrameLayout, ICalendarAdornerLayerSurface
    {
        /// <summary>
        /// Always false, so the render node drawing path is never used for this surface.
        /// </summary>
        public bool RenderNodeEnabled => false;
    }
}
