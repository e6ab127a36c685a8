// Stands in for the Android host: window, inflaters and menus of Mono.Android's Android.Views.
// A window holds the decor view tree; menus keep their items. Inflating layout XML is the
// inflater's seam: LayoutInflater.Factory builds the view for a layout id (set by the layout
// loader); without one, inflating an id throws InflateException.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Lets app code run against Android views with no device: a Window nests a content FrameLayout
    /// under its decor view and fills it directly or by inflating, HostMenu keeps items sorted by
    /// order, and HostWindowManager records added views.
    /// </summary>
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        /// <summary>Builds the views of a layout resource: (inflater, layout id, root, attach) → view.</summary>
        public static Func<LayoutInflater, int, ViewGroup, bool, View> Factory { get; set; }

        protected LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var f = Factory ?? throw new InflateException($"No layout loader for layout #0x{resource:x}");
            return f(this, resource, root, attachToRoot);
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        /// <summary>Fills a menu from a menu resource: (context, menu id, menu) (set by the resource loader).</summary>
        public static Action<Context, int, IMenu> Factory { get; set; }
        public MenuInflater(Context context) { Context = context; }
        public Context Context { get; }
        /// <summary>
        /// With no Factory set, inflating a menu id does nothing and leaves the menu unchanged,
        /// whereas Android reads the menu XML and adds its items.
        /// </summary>
        public virtual void Inflate(int menuRes, IMenu menu) => Factory?.Invoke(Context, menuRes, menu);
    }

    public interface IMenu : IJavaObject
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem Add(string title);
        IMenuItem Add(int titleRes);
        ISubMenu AddSubMenu(string title);
        void RemoveItem(int id);
        void Clear();
        bool HasVisibleItems { get; }
        void SetGroupVisible(int group, bool visible);
        void SetGroupEnabled(int group, bool enabled);
        void Close();
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetIcon(Graphics.Drawables.Drawable icon);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetActionView(View view);
        IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
        IMenuItem SetIntent(Intent intent);
        void SetShowAsAction(ShowAsAction actionEnum);
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        Graphics.Drawables.Drawable Icon { get; }
        View ActionView { get; }
        Intent Intent { get; }
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
    }

    [Flags] public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

    /// <summary>A menu: an ordered list of items.</summary>
    public class HostMenu : Java.Lang.Object, ISubMenu
    {
        readonly List<HostMenuItem> items = new();
        readonly Context context;
        public HostMenu(Context context) { this.context = context; }
        public IMenuItem Item { get; internal set; }
        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];
        public IMenuItem FindItem(int id)
        {
            foreach (var i in items)
            {
                if (i.ItemId == id) return i;
                if (i.SubMenu?.FindItem(id) is IMenuItem s) return s;
            }
            return null;
        }
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new HostMenuItem(context, groupId, itemId, order, title);
            int at = items.FindIndex(x => x.Order > order);
            if (at < 0) items.Add(item); else items.Insert(at, item);
            return item;
        }
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, context?.GetString(titleRes));
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem Add(int titleRes) => Add(0, 0, 0, titleRes);
        public ISubMenu AddSubMenu(string title) { var item = (HostMenuItem)Add(title); var sub = new HostMenu(context) { Item = item }; item.Sub = sub; return sub; }
        public void RemoveItem(int id) => items.RemoveAll(i => i.ItemId == id);
        public void Clear() => items.Clear();
        public bool HasVisibleItems => items.Exists(i => i.IsVisible);
        public void SetGroupVisible(int group, bool visible) { foreach (var i in items) if (i.GroupId == group) i.SetVisible(visible); }
        public void SetGroupEnabled(int group, bool enabled) { foreach (var i in items) if (i.GroupId == group) i.SetEnabled(enabled); }
        /// <summary>
        /// Does nothing here, while Android's Menu.close closes the menu if it is open.
        /// </summary>
        public void Close() { }
    }

    public class HostMenuItem : Java.Lang.Object, IMenuItem
    {
        readonly Context context;
        string title;
        internal HostMenu Sub;
        public HostMenuItem(Context context, int groupId, int itemId, int order, string title) { this.context = context; GroupId = groupId; ItemId = itemId; Order = order; this.title = title; }
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public Java.Lang.ICharSequence TitleFormatted => title == null ? null : new Java.Lang.String(title);
        public IMenuItem SetTitle(string t) { title = t; return this; }
        public IMenuItem SetTitle(int t) { title = context?.GetString(t); return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetIcon(Graphics.Drawables.Drawable icon) { Icon = icon; return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = iconRes == 0 ? null : context?.GetDrawable(iconRes); return this; }
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { ShowAsAction = actionEnum; return this; }
        public IMenuItem SetIntent(Intent intent) { Intent = intent; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;
        public ShowAsAction ShowAsAction { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public Graphics.Drawables.Drawable Icon { get; private set; }
        public View ActionView { get; private set; }
        public Intent Intent { get; private set; }
        public bool HasSubMenu => Sub != null;
        public ISubMenu SubMenu => Sub;
    }

    public abstract class ActionMode : Java.Lang.Object
    {
        public abstract IMenu Menu { get; }
        public abstract MenuInflater MenuInflater { get; }
        public abstract string Title { get; set; }
        public abstract string Subtitle { get; set; }
        public abstract View CustomView { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public abstract void Finish();
        public abstract void Invalidate();

        public interface ICallback : IJavaObject
        {
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            void OnDestroyActionMode(ActionMode mode);
        }
    }

    public interface IWindowManager : IViewManager
    {
        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
        Display DefaultDisplay { get; }
    }

    public sealed class Display : Java.Lang.Object
    {
        /// <summary>
        /// Always copies a freshly constructed DisplayMetrics, whatever its defaults are, where
        /// Android reports the real display; GetRealMetrics and GetSize give the same values.
        /// </summary>
        public void GetMetrics(Util.DisplayMetrics outMetrics) => outMetrics.SetTo(new Util.DisplayMetrics());
        public void GetRealMetrics(Util.DisplayMetrics outMetrics) => GetMetrics(outMetrics);
        public void GetSize(Graphics.Point outSize) { var m = new Util.DisplayMetrics(); outSize.Set(m.WidthPixels, m.HeightPixels); }
        /// <summary>
        /// Always Rotation0, where Android reports the display's current rotation.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    /// <summary>The host's window manager: keeps the views added to it (popups, overlays).</summary>
    public sealed class HostWindowManager : Java.Lang.Object, IWindowManager
    {
        public readonly List<View> Views = new();
        /// <summary>
        /// Adding a view already in Views adds it again and dispatches attach again, while Android
        /// throws IllegalStateException for a view already added.
        /// </summary>
        public void AddView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; Views.Add(view); view.DispatchAttachedToWindow(true); }
        /// <summary>
        /// A view not in Views is ignored, where Android throws IllegalArgumentException for a view
        /// not attached to the window manager.
        /// </summary>
        public void RemoveView(View view) { if (Views.Remove(view)) view.DispatchAttachedToWindow(false); }
        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;
        public Display DefaultDisplay { get; } = new Display();
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        /// <summary>
        /// Type and DimAmount start at 0 here, where Android's default constructor sets the type to
        /// TYPE_APPLICATION and dimAmount starts at 1.
        /// </summary>
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerLayoutParams(int w, int h) : base(w, h) { }
        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
        public GravityFlags Gravity { get; set; }
        public float DimAmount { get; set; }
        public float Alpha { get; set; } = 1;
        public int X { get; set; }
        public int Y { get; set; }
        public int WindowAnimations { get; set; }
        public WindowManagerTypes Type { get; set; }
        public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
    }

    public enum LayoutInDisplayCutoutMode { Default = 0, ShortEdges = 1, Never = 2, Always = 3 }
    public enum WindowManagerTypes { Application = 2, ApplicationPanel = 1000, ApplicationOverlay = 2038 }

    /// <summary>An activity's or dialog's window: its decor view, content and flags.</summary>
    public class Window : Java.Lang.Object
    {
        public Window(Context context) { Context = context; DecorView = new FrameLayout(context) { Id = -1 }; Content = new FrameLayout(context) { Id = ContentId }; ((ViewGroup)DecorView).AddView(Content); }
        public const int IdAndroidContent = 0x01020002;
        public static int ContentId => IdAndroidContent;
        public Context Context { get; }
        public View DecorView { get; }
        public FrameLayout Content { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public View CurrentFocus => FindFocused(DecorView);
        public Graphics.Color StatusBarColor { get; private set; }
        public Graphics.Color NavigationBarColor { get; private set; }
        public Graphics.Drawables.Drawable BackgroundDrawable { get; private set; }
        public IWindowManager WindowManager => (IWindowManager)Context.GetSystemService(Context.WindowService);

        static View FindFocused(View v)
        {
            if (v.IsFocused) return v;
            if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) if (FindFocused(g.GetChildAt(i)) is View f) return f;
            return null;
        }

        public void SetContentView(int layoutResID) { Content.RemoveAllViews(); LayoutInflater.From(Context).Inflate(layoutResID, Content, true); }
        public void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)); }
        public void SetContentView(View view, ViewGroup.LayoutParams @params) { Content.RemoveAllViews(); Content.AddView(view, @params); }
        public void AddContentView(View view, ViewGroup.LayoutParams @params) => Content.AddView(view, @params);
        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);

        public void SetStatusBarColor(Graphics.Color color) => StatusBarColor = color;
        public void SetNavigationBarColor(Graphics.Color color) => NavigationBarColor = color;
        public void SetBackgroundDrawable(Graphics.Drawables.Drawable drawable) => BackgroundDrawable = drawable;
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        /// <summary>
        /// Empty in this stub; on Android this changes whether the decor view fits the system
        /// windows.
        /// </summary>
        public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) { }
        public InsetsController InsetsController { get; } = new InsetsController();
    }

    public sealed class InsetsController : Java.Lang.Object
    {
        /// <summary>
        /// Always 0 here, since nothing sets it, where Android reports the current system bar
        /// appearance.
        /// </summary>
        public int SystemBarsAppearance { get; private set; }
    }

}
