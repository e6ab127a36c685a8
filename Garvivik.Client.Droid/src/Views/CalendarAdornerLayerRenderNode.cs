/*
 * Records a calendar layer's drawing into an Android RenderNode and replays it onto whatever
 * canvas Draw is given. A redraw request is queued through the action slot onto RenderNodeThread.
 * There the node opens a recording canvas and pushes it to OnDrawAsObservable subscribers, who
 * draw into it. The recording is then closed under a lock, and OnDrawn reports the urgency flag.
 * Draw replays the stored display list, recording first on the calling thread if the node holds
 * none.
 */
using System;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Android.Graphics;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// RenderNode を使用するカレンダーの描画レイヤーです。
    /// </summary>
    [DebuggerDisplay("Name: {_layerName}")]
    public class CalendarAdornerLayerRenderNode : ICalendarAdornerLayerSurface
    {
        [UsedImplicitly]
        private readonly string _layerName;

        /// <summary>
        /// Subscribers receive the node's recording canvas, not the screen canvas, and only what
        /// they draw inside their OnNext callback is captured before EndRecording.
        /// </summary>
        private readonly Subject<Canvas> _onDrawAsObservable = new Subject<Canvas>();

        private readonly RenderNode _renderNode;

        private readonly object _recordingLock = new object();

        /// <remarks>
        /// <see cref="OnDrawAsObservable"/> を使用した描画は <see cref="RenderNode"/> に記録されるので、常に <c>true</c> です。
        /// </remarks>
        public bool RenderNodeEnabled => true;

        /// <summary>
        /// カレンダーの下地からの描画要求を伝えます。
        /// </summary>
        public IObservable<Canvas> OnDrawAsObservable => _onDrawAsObservable;

        public RenderNodeThread RenderNodeThread { get; }

        private readonly AsyncActionSlot _actionSlot = new AsyncActionSlot();

        private readonly Subject<DrawRequestArgs> _onDrawn = new Subject<DrawRequestArgs>();

        public IObservable<DrawRequestArgs> OnDrawn => _onDrawn;

        public CalendarAdornerLayerRenderNode(string layerName, AdornerSize size, RenderNodeThread thread)
        {
            _layerName = layerName;
            RenderNodeThread = thread;

            // RenderNode のサイズは、Surface のサイズに合わせる。
            _renderNode = new RenderNode(layerName);
            // The node is placed at the surface origin with the surface's size; UpdateSize later
            // replaces these bounds.
            _renderNode.SetPosition(0, 0, size.Width, size.Height);

        }

        public void RequestRedraw(bool isUrgent)
        {
            // RequestRedraw returns at once without waiting; the recording itself happens later on
            // RenderNodeThread.
            _actionSlot.FireAndForget(async () =>
            {
                // 遅延してでも、描画リクエストを無視したくないので、await で待つ
                await RenderNodeThread.RunAsync(() => RequestRedrawCore(isUrgent), true);
            });
        }

        /// <inheritdoc />
        public void UpdateSize(AdornerSize size)
        {
            // Resizing and re-recording run together on the render thread, and this redraw is
            // always flagged urgent; the returned task is discarded with Forget.
            RenderNodeThread.RunAsync(() =>
            {
                _renderNode.SetPosition(0, 0, size.Width, size.Height);
                RequestRedrawCore(true);
            }, false).Forget();
        }

        public void Draw(Canvas canvas)
        {
            // Before any request has been recorded, Draw records synchronously here, so the first
            // frame is not empty.
            if (!_renderNode.HasDisplayList)
            {
                // 記録された内容が無い場合は、記録し直す。
                RequestRedrawCore(true);
            }

            canvas.DrawRenderNode(_renderNode);
        }

        public void RequestRedrawCore(bool isUrgent)
        {
            // The lock keeps BeginRecording/EndRecording pairs from interleaving when Draw and the
            // render thread record at the same time; OnDrawn fires after the lock is released.
            lock (_recordingLock)
            {
            // RenderNode の中身を記録します
            var recordingCanvas = _renderNode.BeginRecording();
            // The finally block closes the recording even if a subscriber throws, so the node is
            // never left mid-recording for the next BeginRecording.
            try
            {
                // Canvas を渡して、購読者に対して、描画処理を要求する
                _onDrawAsObservable.OnNext(recordingCanvas);
            }
            finally
            {
                // 記録を終了する
                _renderNode.EndRecording();
            }
            }
            
            // 描画が行われたことを通知する。
            _onDrawn.OnNext(new DrawRequestArgs(isUrgent));
        }
    }
}
