// Stands in for AndroidX Core (AndroidX.Core.*): compat helpers forwarding to the framework
// stand-ins, the notification builder, window insets and the nested scroll view.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
        public static Color GetColor(Context context, int id) => context.GetColor(id);
        public static ColorStateList GetColorStateList(Context context, int id) => context.GetColorStateList(id);
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
        public static Java.Util.Concurrent.IExecutor GetMainExecutor(Context context) => new Java.Util.Concurrent.HandlerExecutor(new Handler(Looper.MainLooper));
        public static void StartForegroundService(Context context, Intent intent) => context.StartForegroundService(intent);
        public static Java.Lang.Object GetSystemService(Context context, Java.Lang.Class serviceClass) => context.GetSystemService(serviceClass);
    }

    /// <summary>Content URIs for the files under the roots that the provider's paths XML (its android.support.FILE_PROVIDER_PATHS
    /// meta-data) names: content://authority/root-name/path-under-root. A file under none of them is refused.</summary>
    public class FileProvider : ContentProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = file.CanonicalPath;
            var (name, root) = Roots(authority).Where(r => path.StartsWith(r.Path + "/", StringComparison.Ordinal)).OrderByDescending(r => r.Path.Length).FirstOrDefault();
            if (name == null) throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + path);
            return Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(name) + "/" + Uri.EscapeDataString(path.Substring(root.Length + 1)).Replace("%2F", "/"));
        }

        /// <summary>The roots of the authority's provider: its paths XML's files-path and cache-path, each under the app's files or cache folder.</summary>
        static IEnumerable<(string Name, string Path)> Roots(string authority)
        {
            ContentProvider provider;
            lock (ContentResolver.Providers) ContentResolver.Providers.TryGetValue(authority, out provider);
            var xml = provider?.GetType().GetCustomAttributes(typeof(MetaDataAttribute), true).Cast<MetaDataAttribute>().FirstOrDefault(m => m.Name == "android.support.FILE_PROVIDER_PATHS")?.Resource
                ?? throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            foreach (var e in System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "xml", xml.Substring(xml.IndexOf('/') + 1) + ".xml")).Root.Elements())
            {
                // Only files-path and cache-path roots are read here; other root elements, such as
                // root-path, external-path, external-files-path, external-cache-path and
                // external-media-path, are skipped, while AndroidX maps them to their folders.
                var dir = e.Name.LocalName switch { "files-path" => provider.Context.FilesDir, "cache-path" => provider.Context.CacheDir, _ => null };
                if (dir != null) yield return ((string)e.Attribute("name"), new Java.IO.File(dir, (string)e.Attribute("path") ?? "").CanonicalPath.TrimEnd('/'));
            }
        }

        public override bool OnCreate() => true;
        /// <summary>
        /// Always gives null in this stub, where AndroidX's FileProvider gives a cursor with the
        /// file's display name and size.
        /// </summary>
        public override Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
        /// <summary>As AndroidX's: the type its file name's extension maps to, else application/octet-stream.</summary>
        public override string GetType(Android.Net.Uri uri)
            => Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(uri.Path).TrimStart('.').ToLowerInvariant()) ?? "application/octet-stream";
        /// <summary>The file under the root that the URI's first segment names, as GetUriForFile made it.</summary>
        public override Android.OS.ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode)
        {
            var segments = uri.Path.TrimStart('/').Split('/', 2);
            var root = Roots(uri.Host).FirstOrDefault(r => r.Name == segments[0]).Path ?? throw new Java.Lang.IllegalArgumentException("Unable to find configured root for " + uri);
            var path = System.IO.Path.Combine(root, segments.Length > 1 ? segments[1] : "");
            return mode == "r" && !System.IO.File.Exists(path) ? throw new Java.IO.FileNotFoundException(uri.ToString()) : new Android.OS.ParcelFileDescriptor(path);
        }
        /// <summary>
        /// Returns null here, where AndroidX's FileProvider throws UnsupportedOperationException
        /// for inserts.
        /// </summary>
        public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values) => null;
        /// <summary>
        /// Returns 0 and leaves the file in place in this stub, unlike AndroidX, which deletes the
        /// file the URI names and gives 1 if that worked.
        /// </summary>
        public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs) => 0;
        /// <summary>
        /// Returns 0 here, where AndroidX's FileProvider throws UnsupportedOperationException for
        /// updates.
        /// </summary>
        public override int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs) => 0;
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id, theme);
        public static Color GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColor(id, theme);
        public static ColorStateList GetColorStateList(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColorStateList(id, theme);
        public static float GetFloat(Android.Content.Res.Resources res, int id) => res.GetFloat(id);
    }
}

namespace AndroidX.Core.Graphics
{
    public static class ColorUtils
    {
        /// <summary>
        /// An alpha outside 0 to 255 is shifted in unchecked here, unlike AndroidX, which throws
        /// IllegalArgumentException.
        /// </summary>
        public static int SetAlphaComponent(int color, int alpha) => (color & 0x00FFFFFF) | (alpha << 24);
        public static int BlendARGB(int color1, int color2, float ratio)
        {
            float inv = 1 - ratio;
            return Color.Argb((int)(Color.GetAlphaComponent(color1) * inv + Color.GetAlphaComponent(color2) * ratio), (int)(Color.GetRedComponent(color1) * inv + Color.GetRedComponent(color2) * ratio),
                (int)(Color.GetGreenComponent(color1) * inv + Color.GetGreenComponent(color2) * ratio), (int)(Color.GetBlueComponent(color1) * inv + Color.GetBlueComponent(color2) * ratio)).ToArgb();
        }
        public static double CalculateLuminance(int color)
        {
            static double Lin(int c) { var v = c / 255.0; return v < 0.03928 ? v / 12.92 : Math.Pow((v + 0.055) / 1.055, 2.4); }
            return 0.2126 * Lin(Color.GetRedComponent(color)) + 0.7152 * Lin(Color.GetGreenComponent(color)) + 0.0722 * Lin(Color.GetBlueComponent(color));
        }
    }

    public sealed class Insets : Java.Lang.Object
    {
        Insets(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public static Insets None { get; } = new Insets(0, 0, 0, 0);
        public static Insets Of(int left, int top, int right, int bottom) => new Insets(left, top, right, bottom);
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) => drawable.SetTintList(tint);
        public static void SetTintMode(Android.Graphics.Drawables.Drawable drawable, PorterDuff.Mode mode) => drawable.SetTintMode(mode);
        public static Android.Graphics.Drawables.Drawable Unwrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
    }

    public static class DrawableKt
    {
        /// <summary>Draws the drawable into a new bitmap (its intrinsic size unless given).</summary>
        public static Bitmap ToBitmap(this Android.Graphics.Drawables.Drawable drawable, int width = -1, int height = -1, Bitmap.Config config = null)
        {
            if (width <= 0) width = Math.Max(1, drawable.IntrinsicWidth);
            if (height <= 0) height = Math.Max(1, drawable.IntrinsicHeight);
            var b = Bitmap.CreateBitmap(width, height, config ?? Bitmap.Config.Argb8888);
            var old = drawable.CopyBounds();
            drawable.SetBounds(0, 0, width, height);
            drawable.Draw(new Canvas(b));
            drawable.Bounds = old;
            return b;
        }
    }
}


namespace AndroidX.Core.View
{
    using Android.Views;

    public interface IOnApplyWindowInsetsListener : IJavaObject { WindowInsetsCompat OnApplyWindowInsets(Android.Views.View v, WindowInsetsCompat insets); }
    public interface IViewPropertyAnimatorListener : IJavaObject
    {
        void OnAnimationStart(Android.Views.View view);
        void OnAnimationEnd(Android.Views.View view);
        void OnAnimationCancel(Android.Views.View view);
    }

    public sealed class WindowInsetsCompat : Java.Lang.Object
    {
        readonly Dictionary<int, AndroidX.Core.Graphics.Insets> insets = new();
        WindowInsetsCompat() { }
        public AndroidX.Core.Graphics.Insets GetInsets(int typeMask) { var r = AndroidX.Core.Graphics.Insets.None; foreach (var kv in insets) if ((kv.Key & typeMask) != 0) r = kv.Value; return r; }
        /// <summary>
        /// The IME mask is always reported hidden and every other mask always shown, whatever
        /// insets were set, unlike AndroidX, where visibility follows the window's state.
        /// </summary>
        public bool IsVisible(int typeMask) => typeMask != Type.Ime();
        public int SystemWindowInsetLeft => GetInsets(Type.SystemBars()).Left;
        public int SystemWindowInsetTop => GetInsets(Type.SystemBars()).Top;
        public int SystemWindowInsetRight => GetInsets(Type.SystemBars()).Right;
        public int SystemWindowInsetBottom => GetInsets(Type.SystemBars()).Bottom;

        public sealed class Builder : Java.Lang.Object
        {
            readonly WindowInsetsCompat result = new();
            public Builder() { }
            public Builder(WindowInsetsCompat insets) { foreach (var kv in insets.insets) result.insets[kv.Key] = kv.Value; }
            public Builder SetInsets(int typeMask, AndroidX.Core.Graphics.Insets insets) { result.insets[typeMask] = insets; return this; }
            public Builder SetSystemWindowInsets(AndroidX.Core.Graphics.Insets insets) => SetInsets(Type.SystemBars(), insets);
            /// <summary>
            /// Hands back the same instance on every call, so a later SetInsets on this builder
            /// also changes insets already built, unlike AndroidX, which builds a new object each
            /// time.
            /// </summary>
            public WindowInsetsCompat Build() => result;
        }

        public static class Type
        {
            public static int Ime() => 8;
            public static int SystemBars() => 7;
        }
    }

    /// <summary>Property animation via the framework animator stand-in.</summary>
    public sealed class ViewPropertyAnimatorCompat : Java.Lang.Object
    {
        readonly Android.Views.View view;
        readonly ViewPropertyAnimator animator;
        internal ViewPropertyAnimatorCompat(Android.Views.View view) { this.view = view; animator = view.Animate(); }
        public ViewPropertyAnimatorCompat Alpha(float value) { animator.Alpha(value); return this; }
        public ViewPropertyAnimatorCompat TranslationX(float value) { animator.TranslationX(value); return this; }
        public ViewPropertyAnimatorCompat TranslationY(float value) { animator.TranslationY(value); return this; }
        public ViewPropertyAnimatorCompat ScaleX(float value) { animator.ScaleX(value); return this; }
        public ViewPropertyAnimatorCompat ScaleY(float value) { animator.ScaleY(value); return this; }
        public ViewPropertyAnimatorCompat Rotation(float value) { animator.Rotation(value); return this; }
        public ViewPropertyAnimatorCompat SetDuration(long value) { animator.SetDuration(value); return this; }
        public ViewPropertyAnimatorCompat SetStartDelay(long value) { animator.SetStartDelay(value); return this; }
        public ViewPropertyAnimatorCompat SetInterpolator(Android.Views.Animations.IInterpolator value) { animator.SetInterpolator(value); return this; }
        public ViewPropertyAnimatorCompat WithEndAction(Action action) { animator.WithEndAction(action); return this; }
        public ViewPropertyAnimatorCompat WithStartAction(Action action) { animator.WithStartAction(action); return this; }
        public ViewPropertyAnimatorCompat SetListener(IViewPropertyAnimatorListener listener)
        {
            // Only start and end are forwarded, so OnAnimationCancel is never called, and any
            // earlier WithStartAction or WithEndAction is replaced. AndroidX also reports
            // cancellation to the listener.
            animator.WithStartAction(() => listener?.OnAnimationStart(view)).WithEndAction(() => listener?.OnAnimationEnd(view));
            return this;
        }
        public void Start() => animator.Start();
        public void Cancel() => animator.Cancel();
    }

    public static class ViewCompat
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.View, IOnApplyWindowInsetsListener> insetListeners = new();

        public static ViewPropertyAnimatorCompat Animate(Android.Views.View view) => new ViewPropertyAnimatorCompat(view);
        public static void SetTranslationZ(Android.Views.View view, float translationZ) => view.TranslationZ = translationZ;
        public static float GetTranslationZ(Android.Views.View view) => view.TranslationZ;
        public static void RequestApplyInsets(Android.Views.View view) => view.RequestApplyInsets();
        public static void SetOnApplyWindowInsetsListener(Android.Views.View view, IOnApplyWindowInsetsListener listener) { insetListeners.Remove(view); if (listener != null) insetListeners.Add(view, listener); }
        public static bool IsAttachedToWindow(Android.Views.View view) => view.IsAttachedToWindow;
        public static bool IsLaidOut(Android.Views.View view) => view.IsLaidOut;
        public static int GenerateViewId() => Android.Views.View.GenerateViewId();
        public static bool StartDragAndDrop(Android.Views.View v, ClipData data, Android.Views.View.DragShadowBuilder shadowBuilder, Java.Lang.Object localState, int flags) => v.StartDragAndDrop(data, shadowBuilder, localState, flags);
        public static void UpdateDragShadow(Android.Views.View v, Android.Views.View.DragShadowBuilder shadowBuilder) => v.UpdateDragShadow(shadowBuilder);

        /// <summary>Insets as the host runner delivers them to a view's registered listener.</summary>
        public static WindowInsetsCompat DispatchApplyWindowInsets(Android.Views.View view, WindowInsetsCompat insets)
            => insetListeners.TryGetValue(view, out var l) ? l.OnApplyWindowInsets(view, insets) : insets;
    }

    public class GestureDetectorCompat : Java.Lang.Object
    {
        readonly GestureDetector detector;
        public GestureDetectorCompat(Context context, GestureDetector.IOnGestureListener listener) { detector = new GestureDetector(context, listener); }
        public bool OnTouchEvent(MotionEvent e) => detector.OnTouchEvent(e);
        public bool IsLongpressEnabled { get => detector.IsLongpressEnabled; set => detector.IsLongpressEnabled = value; }
    }
}

namespace AndroidX.Core.Widget
{
    using Android.Widget;

    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public NestedScrollView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;
        /// <summary>
        /// Jumps straight to the position in this stub, while AndroidX animates the scroll;
        /// SmoothScrollingEnabled has no effect here.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
        public bool FullScroll(FocusSearchDirection direction) { ScrollTo(0, direction == FocusSearchDirection.Down ? Math.Max(0, (GetChildAt(0)?.Height ?? 0) - Height) : 0); return true; }
        public override bool CanScrollVertically(int direction) => direction < 0 ? ScrollY > 0 : ScrollY < Math.Max(0, (GetChildAt(0)?.Height ?? 0) - Height);
        protected override void MeasureChildWithMargins(Android.Views.View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
            => Scrolling.MeasureChild(this, child, parentWidthMeasureSpec, widthUsed, parentHeightMeasureSpec, heightUsed, true);
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { base.OnMeasure(widthMeasureSpec, heightMeasureSpec); Scrolling.FillViewport(this, FillViewport, heightMeasureSpec, true); }
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { base.OnLayout(changed, l, t, r, b); ScrollTo(ScrollX, ScrollY); }
        /// <summary>As Android's: the scroll stays within the child (none before it is laid out).</summary>
        public override void ScrollTo(int x, int y) { var (cx, cy) = Scrolling.Clamp(this, x, y); base.ScrollTo(cx, cy); }

        IOnScrollChangeListener nestedScrollChangeListener;
        public void SetOnScrollChangeListener(IOnScrollChangeListener listener) => nestedScrollChangeListener = listener;
        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            nestedScrollChangeListener?.OnScrollChange(this, l, t, oldl, oldt);
        }

        public new interface IOnScrollChangeListener : Android.Runtime.IJavaObject
        {
            void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
        }
    }

}

namespace AndroidX.Core.App
{
    public abstract class SharedElementCallback : Java.Lang.Object
    {
        public virtual void OnMapSharedElements(IList<string> names, IDictionary<string, Android.Views.View> sharedElements) { }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager manager;
        NotificationManagerCompat(Context context) { manager = (NotificationManager)context.GetSystemService(Context.NotificationService); }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);
        public void Notify(int id, Notification notification) => manager.Notify(id, notification);
        public void Notify(string tag, int id, Notification notification) => manager.Notify(tag, id, notification);
        public void Cancel(int id) => manager.Cancel(id);
        public void Cancel(string tag, int id) => manager.Cancel(tag, id);
        public void CancelAll() => manager.CancelAll();
        public bool AreNotificationsEnabled() => manager.AreNotificationsEnabled();
    }

    public static class NotificationCompat
    {
        public const int PriorityMin = -2, PriorityLow = -1, PriorityDefault = 0, PriorityHigh = 1, PriorityMax = 2;
        public const int VisibilityPublic = 1, VisibilityPrivate = 0, VisibilitySecret = -1;
        public const int DefaultAll = -1, DefaultSound = 1, DefaultVibrate = 2, DefaultLights = 4;
        public const string CategoryReminder = "reminder", CategoryEvent = "event", CategoryAlarm = "alarm", CategoryMessage = "msg";

        /// <summary>Builds the framework notification stand-in from the values set.</summary>
        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new();
            public Builder(Context context) { Context = context; }
            public Builder(Context context, string channelId) : this(context) { n.ChannelId = channelId; }
            public Context Context { get; }
            public Context MContext => Context;
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentTitle(Java.Lang.ICharSequence title) { n.Title = title?.ToString(); return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetContentText(Java.Lang.ICharSequence text) { n.Text = text?.ToString(); return this; }
            public Builder SetSmallIcon(int icon) { n.SmallIconResource = icon; return this; }
            public Builder SetLargeIcon(Bitmap icon) { n.LargeIcon = icon; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) => Flag(NotificationFlags.AutoCancel, autoCancel);
            Builder Flag(NotificationFlags f, bool on) { n.Flags = on ? n.Flags | f : n.Flags & ~f; return this; }
            public Builder SetPriority(int priority) { n.Priority = (NotificationPriority)priority; return this; }
            public Builder SetVisibility(int visibility) { n.Visibility = (NotificationVisibility)visibility; return this; }
            public Builder SetDefaults(int defaults) { n.Defaults = (NotificationDefaults)defaults; return this; }
            public Builder SetWhen(long when) { n.When = when; return this; }
            /// <summary>
            /// The argument is ignored in this stub, while AndroidX records whether the timestamp
            /// is shown.
            /// </summary>
            public Builder SetShowWhen(bool show) => this;
            public Builder SetColor(int argb) { n.Color = new Color(argb); return this; }
            /// <summary>
            /// The sound is ignored in this stub, while AndroidX stores it on the notification.
            /// </summary>
            public Builder SetSound(Android.Net.Uri sound) => this;
            /// <summary>
            /// Progress values are ignored in this stub, while AndroidX stores the bar's maximum,
            /// value and indeterminate flag.
            /// </summary>
            public Builder SetProgress(int max, int progress, bool indeterminate) => this;
            public Builder SetCustomContentView(Android.Widget.RemoteViews contentView) { n.ContentView = contentView; return this; }
            public Builder SetContent(Android.Widget.RemoteViews views) { n.ContentView = views; return this; }
            public Builder SetStyle(Style style) { style?.Apply(n); return this; }
            public Builder AddAction(int icon, string title, PendingIntent intent) { n.Actions.Add(new Notification.Action(icon, title, intent)); return this; }
            /// <summary>
            /// Returns the same Notification on every call, so setters used after Build change
            /// notifications already built, unlike AndroidX, which builds a new one each time.
            /// </summary>
            public Notification Build() => n;
        }

        public abstract class Style : Java.Lang.Object { internal abstract void Apply(Notification n); }

        public class BigTextStyle : Style
        {
            string text, title, summary;
            public BigTextStyle() { }
            public BigTextStyle(Builder builder) { builder.SetStyle(this); }
            public BigTextStyle BigText(string cs) { text = cs; return this; }
            public BigTextStyle BigText(Java.Lang.ICharSequence cs) { text = cs?.ToString(); return this; }
            public BigTextStyle SetBigContentTitle(string t) { title = t; return this; }
            public BigTextStyle SetSummaryText(string t) { summary = t; return this; }
            /// <summary>
            /// A big content title overwrites the notification's own title here, where AndroidX
            /// uses it only for the expanded view.
            /// </summary>
            internal override void Apply(Notification n) { n.BigText = text; if (title != null) n.Title = title; if (summary != null) n.SubText = summary; }
        }

        public class InboxStyle : Style
        {
            readonly List<string> lines = new();
            string title, summary;
            public InboxStyle() { }
            public InboxStyle(Builder builder) { builder.SetStyle(this); }
            public InboxStyle AddLine(string cs) { lines.Add(cs); return this; }
            public InboxStyle AddLine(Java.Lang.ICharSequence cs) { lines.Add(cs?.ToString()); return this; }
            public InboxStyle SetBigContentTitle(string t) { title = t; return this; }
            public InboxStyle SetBigContentTitle(Java.Lang.ICharSequence t) { title = t?.ToString(); return this; }
            public InboxStyle SetSummaryText(string t) { summary = t; return this; }
            public InboxStyle SetSummaryText(Java.Lang.ICharSequence t) { summary = t?.ToString(); return this; }
            /// <summary>
            /// A big content title overwrites the notification's own title here, where AndroidX
            /// uses it only for the expanded view.
            /// </summary>
            internal override void Apply(Notification n) { n.Lines.Clear(); n.Lines.AddRange(lines); if (title != null) n.Title = title; if (summary != null) n.SubText = summary; }
        }
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor : IJavaObject { void Execute(Java.Lang.IRunnable command); }

    internal sealed class HandlerExecutor : Java.Lang.Object, IExecutor
    {
        readonly Handler handler;
        public HandlerExecutor(Handler handler) { this.handler = handler; }
        public void Execute(Java.Lang.IRunnable command) => handler.Post(command);
    }

    public sealed class TimeUnit : Java.Lang.Object
    {
        readonly long ms;
        TimeUnit(long ms) { this.ms = ms; }
        public static TimeUnit Milliseconds { get; } = new TimeUnit(1);
        public static TimeUnit Seconds { get; } = new TimeUnit(1000);
        public static TimeUnit Minutes { get; } = new TimeUnit(60000);
        public static TimeUnit Hours { get; } = new TimeUnit(3600000);
        public static TimeUnit Days { get; } = new TimeUnit(86400000);
        /// <summary>
        /// A product that overflows a long wraps around here, unlike Java's TimeUnit, which
        /// saturates at Long.MAX_VALUE or Long.MIN_VALUE.
        /// </summary>
        public long ToMillis(long duration) => duration * ms;
    }
}

namespace Java.Util.Concurrent
{
    public interface IFuture : IJavaObject
    {
        Java.Lang.Object Get();
        bool IsDone { get; }
        bool IsCancelled { get; }
        bool Cancel(bool mayInterruptIfRunning);
    }

    internal sealed class CompletedFuture : Java.Lang.Object, IFuture
    {
        readonly Java.Lang.Object value;
        public CompletedFuture(Java.Lang.Object value) { this.value = value; }
        public Java.Lang.Object Get() => value;
        public bool IsDone => true;
        public bool IsCancelled => false;
        public bool Cancel(bool mayInterruptIfRunning) => false;
    }
}
