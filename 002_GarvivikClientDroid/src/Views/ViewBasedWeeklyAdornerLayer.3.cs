using Android.Graphics;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public partial class ViewBasedWeeklyAdornerLayer : WeeklyAdornerLayerBase<AdornerWeekView>
    {
        /// <summary>
        /// This layer draws nothing here on the canvas.
        /// </summary>
        protected override void OnDraw(Canvas canvas, UserTerm currentViewport)
        {
        }
    }
}
