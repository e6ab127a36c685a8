/*
 * Provides the calendar adorner container as a FrameLayout in which each layer is a child view
 * stretched to fill it, so Android measures, lays out and draws the layers itself. The container
 * only forces an optional exact height during measure and publishes its width after each layout.
 * Touches go to the shared input provider, and ClearLayers drops every layer view at once.
 */
using AndroidX.Annotations;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Media;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Garvivik.Client.Droid.Views
{
    public sealed class ViewBasedCalendarAdornerDecoratorSurface : FrameLayout, ICalendarAdornerLayerSurfaceContainer
    {
        private readonly ReactiveProperty<int> _width = new();
        IReadOnlyReactiveProperty<int> ICalendarAdornerLayerSurfaceContainer.Width => _width;

        public CalendarAdornerInputProvider InputProvider { get; }

        private int? _forceHeight;

        public ViewBasedCalendarAdornerDecoratorSurface(Context context) : base(context)
        {
            InputProvider = new CalendarAdornerInputProvider();
            SetOnTouchListener(InputProvider);
            SetBackgroundColor(KnownColors.White.ToAndroidColor());

            // The container has no content of its own to draw; its child layer views draw
            // themselves.
            SetWillNotDraw(true);
        }

        public ICalendarAdornerLayerSurface CreateLayerSurface(string layerName)
        {
            // Each layer fills the container, and layers added later are drawn above earlier ones
            // because FrameLayout draws children in the order they were added.
            var view = new CalendarAdornerLayerView(Context, layerName);
            view.LayoutParameters = GenerateDefaultLayoutParams();
            view.LayoutParameters.Width = LayoutParams.MatchParent;
            view.LayoutParameters.Height = LayoutParams.MatchParent;
            AddView(view);
            return view;
        }
        
        public void ClearLayers()
        {
            // Removes every child, so every surface returned so far is detached and no longer
            // drawn.
            RemoveAllViews();
        }

        public void SetForceHeight(int height)
        {
            _forceHeight = height;
        }

        public int ResolveDimensionPixelSize([DimenRes] int resourceId) => Resources.GetDimensionPixelSize(resourceId);

        public Drawable ResolveDrawable([DrawableRes] int resourceId) => Context.GetDrawable(resourceId);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_forceHeight != null)
                heightMeasureSpec = MeasureSpec.MakeMeasureSpec(_forceHeight.Value, MeasureSpecMode.Exactly);

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Read after the base layout so the width is the one just assigned; no size is pushed
            // to layers, since they are children resized by the FrameLayout, and height is not
            // published.
            _width.Value = Width;
        }
    }
}
