using Android.Graphics;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views;

public partial class ViewBasedWeeklyAdornerLayer : WeeklyAdornerLayerBase<AdornerWeekView>
{
	/// <summary>
	/// Empty override; this layer draws nothing through the canvas itself.
	/// </summary>
	protected override void OnDraw(Canvas canvas, UserTerm currentViewport)
	{
	}
}
