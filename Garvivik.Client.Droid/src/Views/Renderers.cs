/*
 * Renderers that draw adorner pieces onto a Canvas: a composite of other renderers, a filled
 * rectangle and single-line text. Two of them record drawing into a RenderNode display list and
 * replay it on later draws. AdornerWeekRenderNode takes renderer lists with the same timestamp
 * guard as the week view. It records each accepted list into its own node straight away. Render
 * then only replays that node, re-recording first if the node has no display list.
 */
using Android.Graphics;
using Android.Text;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using System;
using System.Collections.Generic;
using System.Threading;
using AdornerLocation = Garvivik.Client.Droid.Logics.Calendar.Adorner.AdornerLocation;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Children draw in collection order, so later renderers paint over earlier ones.
    /// </summary>
    public class CompositeRenderer : IRenderer
    {
        private readonly IReadOnlyCollection<IRenderer> _renderers;

        public CompositeRenderer(IReadOnlyCollection<IRenderer> renderers)
        {
            _renderers = renderers;
        }

        public void Render(Canvas canvas)
        {
            foreach (var renderer in _renderers)
                renderer.Render(canvas);
        }
    }

    public class RectRenderer : IRenderer
    {
        private readonly AdornerRect _rect;
        private readonly Paint _paint;

        public RectRenderer(AdornerRect rect, Paint paint)
        {
            _rect = rect;
            _paint = paint;
        }

        public void Render(Canvas canvas)
        {
            canvas.DrawRect(_rect.ToAndroidRect(), _paint);
        }
    }

    /// <summary>
    /// Records the wrapped renderer once into a node placed at the given bounds, then replays that
    /// recording on every Render.
    /// </summary>
    public class RenderNodeRenderer : IRenderer
    {
        private readonly IRenderer _renderer;
        private readonly RenderNode _renderNode;

        private RenderNodeRenderer(IRenderer renderer, RenderNode renderNode)
        {
            _renderer = renderer;
            _renderNode = renderNode;
        }

        public static RenderNodeRenderer Create(IRenderer renderer, AdornerRect bounds)
        {
            var renderNode = new RenderNode($"{nameof(RenderNodeRenderer)}");
            renderNode.SetPosition(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);

            CreateDisplayList(renderNode, renderer);

            return new RenderNodeRenderer(renderer, renderNode);
        }

        public void Render(Canvas canvas)
        {
            // Records again if the node has no display list yet.
            if (!_renderNode.HasDisplayList)
                CreateDisplayList(_renderNode, _renderer);
            canvas.DrawRenderNode(_renderNode);
        }

        private static void CreateDisplayList(RenderNode renderNode, IRenderer renderer)
        {
            // EndRecording runs in finally so the node is not left recording if a renderer throws.
            var recorder = renderNode.BeginRecording();
            try
            {
                renderer.Render(recorder);
            }
            finally
            {
                renderNode.EndRecording();
            }
        }
    }

    public class SingleLineTextRenderer : IRenderer
    {
        private readonly bool _ignoreLeading;
        private readonly Layout _layout;
        private readonly AdornerLocation _translation;
        private readonly bool _needCutOff;

        public AdornerLocation Location { get; }

        public int Width { get; }

        public int Height { get; }

        public SingleLineTextRenderer(string text, AdornerLocation location, TextPaint paint, bool ignoreLeading = true, int? clippingWidth = null)
        {
            _ignoreLeading = ignoreLeading;
            Location = location;

            // IsBoring returns null for text that BoringLayout cannot handle. That text gets a
            // StaticLayout with unlimited width and at most one line. Other text gets a
            // BoringLayout limited to the clipping width.
            var metricsBoring = BoringLayout.IsBoring(text, paint);
            var width = clippingWidth ?? int.MaxValue;
            _layout = metricsBoring == null
                ? StaticLayout.Builder.Obtain(text, 0, text.Length, paint, int.MaxValue).SetMaxLines(1).Build()
                : BoringLayout.Make(text, paint, width, Layout.Alignment.AlignNormal, 1.0f, 0.0f, metricsBoring, true);
            Width = Math.Min(width, (int) _layout.GetLineWidth(0));
            _needCutOff = Width == width;

            if (_ignoreLeading == false)
            {
                Height = _layout.Height;
                _translation = Location;
            }
            else
            {
                var fontMetricsInt = _layout.Paint.GetFontMetricsInt();
                // Height covers ascent to descent and leaves out the space above the ascent.
                // Ascent and Top are negative. For example, Top -30 and Ascent -25 give
                // translatedY 5. The layout is drawn 5 px higher, so the ascent lines up with
                // Location.Y.
                Height = fontMetricsInt.Descent - fontMetricsInt.Ascent;

                var translatedY = fontMetricsInt.Ascent - fontMetricsInt.Top;
                _translation = new AdornerLocation(Location.X, Location.Y - translatedY);
            }
        }

        public void Render(Canvas canvas)
        {
            // Save and RestoreToCount undo the translation and clip, so renderers that draw later
            // on the same canvas are not shifted.
            var saveCount = canvas.Save();

            canvas.Translate(_translation.X, _translation.Y);
            if (_needCutOff)
                canvas.ClipRect(0, 0, Width, Height);
            _layout.Draw(canvas);

            canvas.RestoreToCount(saveCount);
        }
    }

    public class AdornerWeekRenderNode : IRenderer, ICalendarAdornerWeekSurface
    {
        /// <summary>
        /// Shared across instances to give each node a distinct name. It is incremented atomically
        /// because instances may be built on several threads.
        /// </summary>
        private static int _count;

        private readonly RenderNode _renderNode;

        private readonly object _timestampLock = new();
        private readonly object _renderLock = new();

        private IReadOnlyList<IRenderer> _renderers;
        private DateTimeOffset _timestamp = DateTimeOffset.MinValue;

        public AdornerWeekRenderNode()
        {
            var id = Interlocked.Increment(ref _count);
            _renderNode = new RenderNode($"{nameof(AdornerWeekRenderNode)}.{id}");
        }

        public void SetPosition(AdornerRect bounds)
        {
            _renderNode.SetPosition(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
        }

        public bool UpdateRenderers(IReadOnlyList<IRenderer> renderers, DateTimeOffset timestamp, bool forceUpdate)
        {
            lock (_timestampLock)
            {
                if (!forceUpdate && _timestamp > timestamp)
                    return false;

                _timestamp = timestamp;
            }

            // The list is published before recording, so a Render that finds no display list
            // records the newest list.
            Interlocked.Exchange(ref _renderers, renderers);

            // Recording takes this lock because UpdateRenderers and Render both record into the
            // same node.
            lock (_renderLock)
            {
                RenderCore(renderers);
            }

            return true;
        }

        public void Render(Canvas canvas)
        {
            // Before the first accepted update this is null, and the node is drawn as it stands.
            var currentRenderers = _renderers;
            var renderNode = _renderNode;
            lock (_renderLock)
            {
                if (!renderNode.HasDisplayList && currentRenderers != null)
                    RenderCore(currentRenderers);
            }

            canvas.DrawRenderNode(renderNode);
        }

        private void RenderCore(IReadOnlyList<IRenderer> renderers)
        {
            var recorder = _renderNode.BeginRecording();
            try
            {
                foreach (var renderer in renderers)
                    renderer.Render(recorder);
            }
            finally
            {
                _renderNode.EndRecording();
            }
        }
    }
}
