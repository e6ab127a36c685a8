// Stands in for the Android host: the window's traversal (ViewRootImpl and Choreographer of
// Android). A root view asking for layout, or one of its views for a redraw, gets one traversal
// posted to the main looper: measure and layout at the window's size (the phone's screen of
// DisplayMetrics) when asked for, the global-layout listeners, the pre-draw listeners, then a
// draw of the whole tree on a canvas that keeps the text each view draws.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Views
{
    static class ViewRoot
    {
        /// <summary>What waits for the next frame is not the app's own step for the host runner, so views redrawn on a timer do not hold it.</summary>
        const int FrameMillis = 16;
        static readonly Dictionary<View, bool> scheduled = new();

        /// <summary>Posts one traversal of an attached root; a layout request made on the main thread runs at once,
        /// a redraw or a request from another thread (a timer's) at the next frame.</summary>
        internal static void Schedule(View root, bool layout)
        {
            if (!root.IsAttachedToWindow || root.Parent != null) return;
            layout &= Looper.MainLooper.IsCurrentThread;
            lock (scheduled)
            {
                if (scheduled.TryGetValue(root, out var soon) && (soon || !layout)) return;
                scheduled[root] = layout;
            }
            var handler = new Handler(Looper.MainLooper);
            if (layout) handler.Post(() => Traverse(root, true)); else handler.PostDelayed(() => Traverse(root, false), FrameMillis);
        }

        static void Traverse(View root, bool layout)
        {
            lock (scheduled) { if (!scheduled.TryGetValue(root, out var soon) || soon != layout) return; scheduled.Remove(root); }
            if (!root.IsAttachedToWindow || root.Parent != null) return;
            if (root.IsLayoutRequested)
            {
                var screen = new Util.DisplayMetrics();
                var lp = root.LayoutParameters;
                root.Measure(Spec(lp?.Width ?? ViewGroup.LayoutParams.MatchParent, screen.WidthPixels), Spec(lp?.Height ?? ViewGroup.LayoutParams.MatchParent, screen.HeightPixels));
                root.Layout(0, 0, root.MeasuredWidth, root.MeasuredHeight);
                Each(root, v => v.ViewTreeObserverOrNull?.DispatchOnGlobalLayout());
            }
            bool draw = true;
            Each(root, v => draw &= v.ViewTreeObserverOrNull?.DispatchOnPreDraw() ?? true);
            if (!draw) { Schedule(root, false); return; }
            Each(root, v => v.ClearDrawnText());
            root.Draw(new Graphics.Canvas(root.Width, root.Height));
        }

        static int Spec(int size, int screen) => size >= 0 ? View.MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly)
            : View.MeasureSpec.MakeMeasureSpec(screen, size == ViewGroup.LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);

        static void Each(View v, Action<View> a)
        {
            a(v);
            if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) if (g.GetChildAt(i) is View c) Each(c, a);
        }
    }
}
