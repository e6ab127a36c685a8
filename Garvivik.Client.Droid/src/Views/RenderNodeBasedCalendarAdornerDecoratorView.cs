/*
 * Hosts calendar adorner layers as render nodes that are all drawn onto this one view's hardware
 * canvas. CreateLayerSurface builds a layer at the current size, registers it, and feeds its
 * OnDrawn notifications into _drawRequested. That stream passes urgent requests straight through
 * and throttles the others; each emitted request ends in PostInvalidate, which makes OnDraw ask
 * every layer to draw. OnLayout pushes any new pixel size to every registered layer before
 * publishing it on _size, which also drives the Width exposed through the container interface.
 * Cleanup disposes the subscriptions collected in _listeners.
 */
using AndroidX.Annotations;
using Garvivik.Client.Droid.Logics;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Media;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Reactive.Concurrency;

namespace Garvivik.Client.Droid.Views
{
    public sealed class RenderNodeBasedCalendarAdornerDecoratorView : View, ICalendarAdornerLayerSurfaceContainer, ICleanable
    {
        public RenderNodeThread RenderNodeThread { get; } = new RenderNodeThread();
        /// <summary>
        /// Holds the size from the last layout; layers created before any layout get its initial
        /// value and are corrected when OnLayout sees a different size.
        /// </summary>
        private readonly ReactiveProperty<AdornerSize> _size = new(); 
        private readonly List<CalendarAdornerLayerRenderNode> _layers = new();
        private readonly CompositeDisposable _listeners = new();
        private readonly IReadOnlyReactiveProperty<int> _width;
        private readonly Subject<DrawRequestArgs> _drawRequested = new Subject<DrawRequestArgs>();
        IReadOnlyReactiveProperty<int> ICalendarAdornerLayerSurfaceContainer.Width => _width;

        /// <summary>
        /// When set, the next measure pass uses this exact height; null leaves the parent's height
        /// spec alone, and setting it does not request a layout by itself.
        /// </summary>
        private int? _forceHeight;

        public RenderNodeBasedCalendarAdornerDecoratorView(Context context) : base(context)
        {
            InputProvider = new CalendarAdornerInputProvider();
            SetOnTouchListener(InputProvider);
            SetBackgroundColor(KnownColors.White.ToAndroidColor());
            // Keeps OnDraw running, since layer content reaches the screen only from there.
            SetWillNotDraw(false);

            // `Width` の型なんだけど、`ReactiveProperty<AdornerSize>`なので、型が合わせられない
            _width = _size.Select(x => x.Width).ToReadOnlyReactiveProperty();

            // Splits requests into an urgent group and a non-urgent group; for example, three
            // non-urgent requests 100 ms apart yield one redraw 500 ms after the last, while each
            // urgent one redraws at once.
            _drawRequested.GroupBy(x => x.IsUrgent).SelectMany(xs =>
            {
                if (xs.Key)
                {
                    return xs;
                }
                else
                {
                    // 内部でScheduler.ThreadPoolが動いてるため、
                    // 全体として非同期で動く関係上、このスロットリングが必要
                    // スロットリングしていないと、短い間に描画し過ぎてクラッシュしてしまう
                    return xs.Throttle(TimeSpan.FromMilliseconds(500));
                }
            }).SubscribeWeakWithLogging(_ =>
            {
                // PostInvalidate is used because throttled items arrive on a scheduler thread, not
                // the UI thread.
                PostInvalidate();
            }).AddTo(_listeners);

            // Seeds both paths so the view redraws immediately and once more after the throttle
            // interval.
            _drawRequested.OnNext(new(isUrgent: true));
            _drawRequested.OnNext(new(isUrgent: false));
        }

        public CalendarAdornerInputProvider InputProvider {get;}

        public ICalendarAdornerLayerSurface CreateLayerSurface(string layerName)
        {
            var size = _size.Value;

            // The layer is created with the size known now; later changes reach it through
            // UpdateSize in OnLayout.
            var layer = new CalendarAdornerLayerRenderNode(layerName, size, RenderNodeThread);
            _layers.Add(layer);
            
            // Invalidate must be called on the UI thread, so layers are expected to be created
            // there.
            Invalidate();
            // The subscription lives in _listeners so Cleanup stops forwarding; the layer itself
            // stays in _layers.
            layer
                .OnDrawn
                .ObserveOn(TaskPoolScheduler.Default)
                .SubscribeWeakOnOriginalThread(x => _drawRequested.OnNext(x))
                .AddTo(_listeners);
            return layer;
        }

        public void SetForceHeight(int height)
        {
            _forceHeight = height;
        }

        public int ResolveDimensionPixelSize([DimenRes] int resourceId) => Resources.GetDimensionPixelSize(resourceId);

        public Drawable ResolveDrawable([DrawableRes] int resourceId) => Context.GetDrawable(resourceId);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // For example, a forced height of 300 becomes an exact 300 px spec whatever the parent
            // offered; the width spec is untouched.
            if (_forceHeight != null)
                heightMeasureSpec = MeasureSpec.MakeMeasureSpec(_forceHeight.Value, MeasureSpecMode.Exactly);

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            var size = new AdornerSize(width: Width, height: Height);

            // 画素数変わってないなら何もしない
            if (_size.Value.Equals(size))
            {
                return;
            }

            // 配下のレイヤー全部に更新する。
            foreach (var layer in _layers)
            {
                // Layers are resized before _size changes, so Width subscribers observe layers
                // already at the new size.
                layer.UpdateSize(size);
            }

            _size.Value = size;
        }

        /// <summary>
        /// 特殊注意：このViewをRecyclerViewに組み込む際、
        /// LinearLayoutCanvas.beforeDispatchDraw内でRenderNodeの描画を行う必要がある
        /// </summary>
        /// <remarks>
        /// なんでこういうことをしないといけないのか分かりやすいのはこの辺
        /// https://github.com/xamarin/monodroid-samples/blob/f6a1864f56ba9416a3c09a46fec16f432cede2ee/android-10/CustomViews/ListViewShadows/listviewshadows/ListViewShadows.cs#L86
        /// </remarks>
        protected override void OnDraw(Canvas? canvas)
        {
            base.OnDraw(canvas);
            // A null canvas leaves only what the base class drew.
            if (canvas == null) return;

            // ハードウェアアクセラレーションが効いてないとき
            // RenderNodeの描画は行わない
            if (canvas.IsHardwareAccelerated)
            {
                // On a software canvas the layers are skipped and only the white background
                // appears.
                foreach (var layer in _layers)
                {
                    layer.Draw(canvas);
                }
            }
        }

        public void Cleanup()
        {
            // Layers created after this still get a subscription, but adding it to the disposed
            // composite disposes it at once.
            _listeners.Dispose();
        }
    }
}
