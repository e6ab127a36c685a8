/*
 * Base for calendar overlay layers. It keeps the current visible term under a reader/writer lock
 * and forwards each surface draw to OnDraw together with that term. It also turns layout changes
 * into urgent redraws. Nothing is drawn until ChangeViewport has set a term at least once, and
 * only while the listeners from RegisterListeners are active.
 */
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Android.Graphics;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Threading;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 表示中の期間にあった予定等の情報を描画するレイヤーの基底
    /// </summary>
    public abstract class CalendarAdornerLayerBase : ICalendarAdornerLayer
    {
        private readonly ICalendarAdornerLayerSurface _layerSurface;
        /// <summary>
        /// Null until the first ChangeViewport; while null, draw signals are dropped.
        /// </summary>
        private UserTerm? _currentViewport;

        protected IAdornerSizeProvider SizeProvider { get; }

        protected bool RenderNodeEnabled => _layerSurface.RenderNodeEnabled;

        protected CalendarAdornerLayerBase(
            ICalendarAdornerLayerSurface layerSurface, IAdornerSizeProvider sizeProvider)
        {
            SizeProvider = sizeProvider;
            _layerSurface = layerSurface;
        }

        /// <summary>
        /// Guards _currentViewport between ChangeViewport writes and GetCurrentViewport reads.
        /// </summary>
        private readonly System.Threading.ReaderWriterLockSlim _viewportLock =
            new System.Threading.ReaderWriterLockSlim();

        // シグナルを登録する
        public IDisposable RegisterListeners()
        {
            var drawListener = _layerSurface
                .OnDrawAsObservable
                .SubscribeWeakOnOriginalThread(canvas =>
                {
                    if (GetCurrentViewport() is UserTerm nonNullTerm)
                    {
                        OnDraw(canvas, nonNullTerm);
                    }
                });
            var layoutListener = SizeProvider.LayoutChanged
                .SubscribeWeakWithLogging(_ => OnLayoutChanged());

            // One disposable covers the draw, layout and subclass subscriptions, so disposing it
            // stops all three.
            return StableCompositeDisposable.Create(
                StableCompositeDisposable.Create(drawListener, layoutListener),
                RegisterListenersCore());
        }

        /// <summary>
        /// 現在表示中の期間情報
        /// </summary>
        public void ChangeViewport(UserTerm term)
        {
            using (_viewportLock.WriteLock())
            {
                _currentViewport = term;
            }
            // Runs after the write lock is released, so subclass code here does not block viewport
            // reads.
            ChangeViewportCore(term);
        }

        protected abstract IDisposable RegisterListenersCore();

        /// <summary>
        /// 描画中に与えらえる
        /// <see cref="Canvas"/>と表示期間情報
        /// </summary>
        protected abstract void OnDraw(Canvas canvas, UserTerm currentViewport);

        public virtual void Collect()
        {
        }

        public virtual ICalendarAdornerEvent? GetEventOrNull(AdornerInputType inputType, AdornerLocation location)
            => null;

        /// <summary>
        /// By default a layout change asks the surface for an urgent redraw.
        /// </summary>
        protected virtual void OnLayoutChanged()
            => RequestRedraw(isUrgent: true);

        protected UserTerm? GetCurrentViewport()
        {
            using (_viewportLock.ReadLock())
            {
                return _currentViewport;
            }
        }

        protected virtual void ChangeViewportCore(UserTerm currentViewport)
        {
        }

        protected void RequestRedraw(bool isUrgent)
            => _layerSurface.RequestRedraw(isUrgent);
    }
}
