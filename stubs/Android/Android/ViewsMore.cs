// Stands in for the Android host: more of Android.Views of Mono.Android (input events, menus,
// inflater, window, animators). Values are kept; the host runner feeds input events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    /// <summary>
    /// Imitates the Android.Views input, observer and animator types and the Android.Content clip
    /// data, keeping the values it is given and raising callbacks only when the host runner feeds
    /// events or calls a dispatch method.
    /// </summary>
    public enum OverScrollMode { Always = 0, IfContentScrolls = 1, Never = 2 }
    public enum MeasureSpecMode { Unspecified = 0, AtMost = unchecked((int)0x80000000), Exactly = 0x40000000 }
    public enum DescendantFocusability { BeforeDescendants = 0x20000, AfterDescendants = 0x40000, BlockDescendants = 0x60000 }
    [Flags] public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }
    [Flags] public enum StatusBarVisibility { Visible = 0, Hidden = 1 }
    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512, LayoutFullscreen = 1024,
        Immersive = 2048, ImmersiveSticky = 4096, LightStatusBar = 8192, LightNavigationBar = 16,
    }
    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }
    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 2, NotFocusable = 8, NotTouchable = 16, KeepScreenOn = 128, LayoutInScreen = 256, LayoutNoLimits = 512, Fullscreen = 1024,
        Secure = 8192, TranslucentStatus = 67108864, TranslucentNavigation = 134217728, DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, HoverMove = 7, Scroll = 8, HoverEnter = 9, HoverExit = 10, Mask = 255, PointerIndexMask = 0xff00 }

    /// <summary>A touch event: action, position and time, as the host runner makes it.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        float x, y, rawX, rawY;
        MotionEvent() { }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, rawX = x, rawY = y };
        /// <summary>
        /// metaState is dropped in this stub, while Android keeps it on the event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, int action, float x, float y, int metaState)
            => Obtain(downTime, eventTime, (MotionEventActions)action, x, y, 0);
        public static MotionEvent Obtain(MotionEvent other)
            => new MotionEvent { DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, x = other.x, y = other.y, rawX = other.rawX, rawY = other.rawY };

        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public float GetX() => x;
        public float GetY() => y;
        /// <summary>
        /// The pointer index is ignored here, so every pointer reports the single stored position,
        /// unlike Android, which returns each pointer's own coordinates.
        /// </summary>
        public float GetX(int pointerIndex) => x;
        public float GetY(int pointerIndex) => y;
        public void SetLocation(float x, float y) { this.x = x; this.y = y; }
        public void Recycle() { }
    }

    [Flags] public enum MetaKeyStates { None = 0, ShiftOn = 1, AltOn = 2, CtrlOn = 4096 }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public enum Keycode
    {
        Unknown = 0, Back = 4, Enter = 66, Del = 67, Tab = 61, Space = 62, Escape = 111, Menu = 82, Search = 84,
        DpadUp = 19, DpadDown = 20, DpadLeft = 21, DpadRight = 22, DpadCenter = 23, VolumeUp = 24, VolumeDown = 25, NumpadEnter = 160,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public int RepeatCount { get; set; }
        /// <summary>
        /// Always false in this stub, while Android reports whether the key event was canceled.
        /// </summary>
        public bool IsCanceled => false;
        public MetaKeyStates MetaState { get; set; }
        public static bool MetaStateHasNoModifiers(MetaKeyStates metaState) => metaState == 0;
        public static bool MetaStateHasNoModifiers(int metaState) => metaState == 0;
        public long EventTime { get; } = Android.OS.SystemClock.UptimeMillis();
    }

    public enum DragAction { Started = 1, Location = 2, Drop = 3, Ended = 4, Entered = 5, Exited = 6 }

    public class DragEvent : Java.Lang.Object
    {
        public DragEvent(DragAction action, float x, float y, ClipData clipData, Java.Lang.Object localState, bool result)
        { Action = action; X = x; Y = y; ClipData = clipData; LocalState = localState; Result = result; }
        public DragAction Action { get; }
        public float X { get; }
        public float Y { get; }
        public ClipData ClipData { get; }
        public ClipDescription ClipDescription => ClipData?.Description;
        public Java.Lang.Object LocalState { get; }
        public bool Result { get; }
        public float GetX() => X;
        public float GetY() => Y;
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;
        public event EventHandler<PreDrawEventArgs> PreDraw;
        public event EventHandler ScrollChanged;
        readonly List<IOnGlobalLayoutListener> globalLayoutListeners = new();
        readonly List<IOnPreDrawListener> preDrawListeners = new();

        /// <summary>
        /// Always true here, whereas Android reports false once the observer is no longer alive.
        /// </summary>
        public bool IsAlive => true;

        /// <summary>Raised by the host runner after a layout pass.</summary>
        public void DispatchOnGlobalLayout()
        {
            foreach (var l in globalLayoutListeners.ToArray()) l.OnGlobalLayout();
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised by the host runner before a draw; false cancels it.</summary>
        public bool DispatchOnPreDraw()
        {
            bool go = true;
            foreach (var l in preDrawListeners.ToArray()) go &= l.OnPreDraw();
            if (PreDraw != null) { var e = new PreDrawEventArgs(true); PreDraw(this, e); go &= e.Handled; }
            return go;
        }

        public void DispatchOnScrollChanged() => ScrollChanged?.Invoke(this, EventArgs.Empty);

        public interface IOnGlobalLayoutListener : IJavaObject { void OnGlobalLayout(); }
        public interface IOnPreDrawListener : IJavaObject { bool OnPreDraw(); }
        public class PreDrawEventArgs : EventArgs { public PreDrawEventArgs(bool handled) { Handled = handled; } public bool Handled { get; set; } }
    }

    /// <summary>Animates view properties: the target values are applied when the animation runs
    /// on the main looper after its duration.</summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        readonly List<Action> changes = new();
        Animation.Animator.IAnimatorListener listener;
        Action startAction, endAction;
        long duration = 300, startDelay;
        int generation;

        internal ViewPropertyAnimator(View view) { this.view = view; }

        ViewPropertyAnimator Add(Action a) { if (changes.Count == 0) Schedule(); changes.Add(a); return this; }

        void Schedule()
        {
            int g = ++generation;
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                if (g != generation) return;
                startAction?.Invoke(); listener?.OnAnimationStart(null);
                // Values jump to their targets when the delay and duration have passed, while
                // Android changes them frame by frame.
                new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(() => { if (g == generation) Finish(); }, startDelay + duration);
            });
        }

        void Finish()
        {
            var todo = changes.ToArray(); changes.Clear();
            foreach (var c in todo) c();
            var end = endAction; endAction = null; startAction = null;
            end?.Invoke(); listener?.OnAnimationEnd(null);
        }

        public ViewPropertyAnimator Alpha(float value) => Add(() => view.Alpha = value);
        public ViewPropertyAnimator ScaleX(float value) => Add(() => view.ScaleX = value);
        public ViewPropertyAnimator ScaleY(float value) => Add(() => view.ScaleY = value);
        public ViewPropertyAnimator TranslationX(float value) => Add(() => view.TranslationX = value);
        public ViewPropertyAnimator TranslationY(float value) => Add(() => view.TranslationY = value);
        public ViewPropertyAnimator TranslationZ(float value) => Add(() => view.TranslationZ = value);
        public ViewPropertyAnimator X(float value) => Add(() => view.X = value);
        public ViewPropertyAnimator Y(float value) => Add(() => view.Y = value);
        public ViewPropertyAnimator Rotation(float value) => Add(() => view.Rotation = value);
        public ViewPropertyAnimator SetDuration(long d) { duration = d; return this; }
        public ViewPropertyAnimator SetStartDelay(long d) { startDelay = d; return this; }
        /// <summary>
        /// The interpolator is ignored in this stub, while Android uses it to shape the animation
        /// over time.
        /// </summary>
        public ViewPropertyAnimator SetInterpolator(Animation.ITimeInterpolator interpolator) => this;
        public ViewPropertyAnimator SetListener(Animation.Animator.IAnimatorListener l) { listener = l; return this; }
        public ViewPropertyAnimator WithStartAction(Action a) { startAction = a; return this; }
        public ViewPropertyAnimator WithEndAction(Action a) { endAction = a; return this; }
        public ViewPropertyAnimator WithStartAction(Java.Lang.IRunnable r) => WithStartAction(r.Run);
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable r) => WithEndAction(r.Run);
        public ViewPropertyAnimator WithLayer() => this;
        public long Duration => duration;
        public void Start() { }
        public void Cancel() { generation++; changes.Clear(); listener?.OnAnimationCancel(null); }
    }

    public sealed class WindowInsets : Java.Lang.Object
    {
        public WindowInsets() { }
        public WindowInsets(int left, int top, int right, int bottom) { SystemWindowInsetLeft = left; SystemWindowInsetTop = top; SystemWindowInsetRight = right; SystemWindowInsetBottom = bottom; }
        public int SystemWindowInsetLeft { get; }
        public int SystemWindowInsetTop { get; }
        public int SystemWindowInsetRight { get; }
        public int SystemWindowInsetBottom { get; }
    }

    public abstract class ViewOutlineProvider : Java.Lang.Object
    {
        /// <summary>
        /// Uses the view bounds in this stub, while Android takes the outline from the view's
        /// background drawable.
        /// </summary>
        public static ViewOutlineProvider Background { get; } = new BoundsProvider();
        public static ViewOutlineProvider Bounds { get; } = new BoundsProvider();
        public abstract void GetOutline(View view, Graphics.Outline outline);
        sealed class BoundsProvider : ViewOutlineProvider
        {
            public override void GetOutline(View view, Graphics.Outline outline) => outline.SetRect(0, 0, view.Width, view.Height);
        }
    }
}

namespace Android.Content
{
    public class ClipDescription : Java.Lang.Object
    {
        public ClipDescription(string label, string[] mimeTypes) { Label = label; MimeTypes = mimeTypes ?? Array.Empty<string>(); }
        public string Label { get; }
        public string[] MimeTypes { get; }
        public const string MimetypeTextPlain = "text/plain";
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new();
        public ClipData(string label, string[] mimeTypes, Item item) : this(new ClipDescription(label, mimeTypes), item) { }
        public ClipData(ClipDescription description, Item item) { Description = description; items.Add(item); }
        public ClipDescription Description { get; }
        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new[] { ClipDescription.MimetypeTextPlain }, new Item(text));
        public static ClipData NewPlainText(string label, Java.Lang.ICharSequence text) => NewPlainText(label, text?.ToString());
        public static ClipData NewIntent(string label, Intent intent) => new ClipData(label, new[] { "text/vnd.android.intent" }, new Item(intent));

        public class Item : Java.Lang.Object
        {
            public Item(string text) { Text = text; }
            public Item(Android.Net.Uri uri) { Uri = uri; }
            public Item(Intent intent) { Intent = intent; }
            public string Text { get; }
            public Android.Net.Uri Uri { get; }
            public Intent Intent { get; }
        }
    }
}

namespace Android.Views
{
    /// <summary>Turns touch events into taps, long presses, scrolls and flings for its listener.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener listener;
        MotionEvent down, lastUp;
        float lastX, lastY;
        bool scrolled;

        public GestureDetector(Context context, IOnGestureListener listener) : this(context, listener, null) { }
        public GestureDetector(Context context, IOnGestureListener listener, Android.OS.Handler handler) { this.listener = listener; }
        public GestureDetector(IOnGestureListener listener) { this.listener = listener; }
        public bool IsLongpressEnabled { get; set; } = true;
        /// <summary>
        /// Never set in this stub, so double taps and confirmed single taps are never reported,
        /// while Android sets it in the constructor when the listener also implements
        /// IOnDoubleTapListener.
        /// </summary>
        public IOnDoubleTapListener DoubleTapListener { get; private set; }

        public bool OnGenericMotionEvent(MotionEvent e) => false;

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    bool isDouble = lastUp != null && e.EventTime - lastUp.EventTime < 300 && DoubleTapListener != null;
                    down = MotionEvent.Obtain(e); lastX = e.GetX(); lastY = e.GetY(); scrolled = false;
                    if (isDouble) { DoubleTapListener.OnDoubleTap(down); lastUp = null; }
                    return listener.OnDown(e);
                case MotionEventActions.Move:
                    if (down == null) return false;
                    float dx = lastX - e.GetX(), dy = lastY - e.GetY();
                    // The threshold is fixed at 8 here, while Android takes its touch slop from
                    // ViewConfiguration.
                    if (!scrolled && Math.Abs(e.GetX() - down.GetX()) < 8 && Math.Abs(e.GetY() - down.GetY()) < 8) return false;
                    scrolled = true; lastX = e.GetX(); lastY = e.GetY();
                    return listener.OnScroll(down, e, dx, dy);
                case MotionEventActions.Up:
                    if (down == null) return false;
                    bool handled;
                    // A long press is reported only on release here, while Android fires it from a
                    // timer while the finger is still down; OnShowPress is never called in this
                    // stub.
                    if (!scrolled && IsLongpressEnabled && e.EventTime - down.DownTime >= 500) { listener.OnLongPress(down); handled = true; }
                    else if (!scrolled) { handled = listener.OnSingleTapUp(e); DoubleTapListener?.OnSingleTapConfirmed(e); }
                    else
                    {
                        float t = Math.Max(1, e.EventTime - down.EventTime) / 1000f;
                        // Called on every release after a scroll, with the average velocity since
                        // the down event, while Android measures velocity with a tracker and calls
                        // OnFling only above a minimum fling velocity.
                        handled = listener.OnFling(down, e, (e.GetX() - down.GetX()) / t, (e.GetY() - down.GetY()) / t);
                    }
                    lastUp = MotionEvent.Obtain(e); down = null;
                    return handled;
                case MotionEventActions.Cancel:
                    down = null;
                    return false;
            }
            return false;
        }

        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public interface IOnDoubleTapListener : IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public SimpleOnGestureListener() { }
            protected SimpleOnGestureListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }

    /// <summary>Pinch scaling; with a single pointer there is no scale, so it reports none.</summary>
    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener listener;
        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { this.listener = listener; }
        public float ScaleFactor { get; private set; } = 1;
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public bool IsInProgress { get; private set; }
        /// <summary>
        /// Only records the focus point and never calls the listener, so ScaleFactor stays 1 and
        /// IsInProgress stays false, while Android tracks multiple pointers to report pinches.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e) { FocusX = e.GetX(); FocusY = e.GetY(); return false; }

        public interface IOnScaleGestureListener : IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public SimpleOnScaleGestureListener() { }
            protected SimpleOnScaleGestureListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }
    }
}
