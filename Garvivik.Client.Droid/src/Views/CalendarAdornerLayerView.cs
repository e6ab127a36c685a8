/*
 * Provides a transparent Android FrameLayout used as the drawing surface for a calendar adorner
 * layer. Each OnDraw pass hands its canvas to the subscribers of OnDrawAsObservable unless
 * SuspendDraw is set. RequestRedraw posts Invalidate through the UI dispatcher, so the next frame
 * raises OnDraw again.
 */
using System;
using System.Reactive.Subjects;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views
{
	/// <summary>
	/// カレンダーアドーナー用の描画クラス。
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Name: {_layerName}")]
	public sealed class CalendarAdornerLayerView : FrameLayout, ICalendarAdornerLayerSurface
	{
		[UsedImplicitly]
		private readonly string _layerName;

		private readonly Subject<Canvas> _onDrawAsObservable = new Subject<Canvas>();

		public bool RenderNodeEnabled => false;

		public IObservable<Canvas> OnDrawAsObservable => _onDrawAsObservable;
		public bool SuspendDraw { get; set; }

		public CalendarAdornerLayerView(Context context, string layerName) : base(context)
		{
			_layerName = layerName;
			SetBackgroundColor(Color.Transparent);
		}

		/// <summary>
		/// The view redraws on its next frame either way, so isUrgent changes nothing here.
		/// </summary>
		public void RequestRedraw(bool isUrgent) => UIDispatcher.DispatchAndForget(Invalidate);

		public LayoutParams GenerateDefaultLayoutParams(int width, int height)

			=> new LayoutParams(width, height);

		protected override void OnDraw(Canvas canvas)
		{
			// Checked before base.OnDraw, so a suspended layer draws nothing at all, not even its
			// own background.
			if (SuspendDraw)
				return;

			base.OnDraw(canvas);

			if (canvas == null)
				return;

			_onDrawAsObservable.OnNext(canvas);
		}
	}
}
