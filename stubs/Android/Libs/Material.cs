// Stands in for Google Material Components (Google.Android.Material.*). Plain widget classes over
// the framework stand-ins: tabs keep their tabs and selection, a bottom sheet behaviour keeps its
// state and tells its callbacks, a snackbar is recorded when shown.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.AppBar
{
    public class AppBarLayout : LinearLayout
    {
        readonly List<IOnOffsetChangedListener> listeners = new();
        public AppBarLayout(Context context) : base(context) { Orientation = global::Android.Widget.Orientation.Vertical; }
        public AppBarLayout(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { Orientation = global::Android.Widget.Orientation.Vertical; }
        protected AppBarLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public bool Expanded { get; private set; } = true;
        public void SetExpanded(bool expanded) => SetExpanded(expanded, false);
        /// <summary>
        /// Expanded changes at once and animate is ignored. Every listener gets offset 0, even when
        /// collapsing, while the real layout reports its actual vertical offset, which goes
        /// negative down to minus its total scroll range when collapsed.
        /// </summary>
        public void SetExpanded(bool expanded, bool animate) { Expanded = expanded; foreach (var l in listeners.ToArray()) l.OnOffsetChanged(this, 0); }
        public interface IOnOffsetChangedListener : IJavaObject { void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset); }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public const int ScrollFlagScroll = 1, ScrollFlagExitUntilCollapsed = 2, ScrollFlagEnterAlways = 4, ScrollFlagEnterAlwaysCollapsed = 8, ScrollFlagSnap = 16;
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }

        public class ScrollingViewBehavior : CoordinatorLayout.Behavior { public ScrollingViewBehavior() { } public ScrollingViewBehavior(Context context, global::Android.Util.IAttributeSet attrs) { } }
    }

    public class CollapsingToolbarLayout : FrameLayout
    {
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public CollapsingToolbarLayout(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
    }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>Tabs with a selection; set up with a pager, tabs follow its pages and selection.</summary>
    public class TabLayout : HorizontalScrollView
    {
        public const int ModeScrollable = 0, ModeFixed = 1, ModeAuto = 2, GravityFill = 0, GravityCenter = 1, GravityStart = 2;
        readonly List<Tab> tabs = new();
        readonly List<IOnTabSelectedListener> listeners = new();
        AndroidX.ViewPager.Widget.ViewPager pager;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public TabLayout(Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TabLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public event EventHandler<TabReselectedEventArgs> TabReselected;

        public int SelectedTabPosition { get; private set; } = -1;
        public int TabCount => tabs.Count;
        public ColorStateList TabTextColors { get; set; }
        /// <summary>
        /// Does nothing here. The real TabLayout recolours its selection indicator.
        /// </summary>
        public void SetSelectedTabIndicatorColor(int color) { }
        public void SetTabTextColors(int normalColor, int selectedColor) => TabTextColors = new ColorStateList(new[] { new[] { 16842913 }, Array.Empty<int>() }, new[] { selectedColor, normalColor });

        public Tab NewTab() => new Tab(this);
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public void AddTab(Tab tab) => AddTab(tab, tabs.Count == 0);
        public void AddTab(Tab tab, bool setSelected) { tab.Position = tabs.Count; tabs.Add(tab); if (setSelected) SelectTab(tab); }
        public void AddTab(Tab tab, int position) { tabs.Insert(position, tab); Renumber(); if (tabs.Count == 1) SelectTab(tab); }
        /// <summary>
        /// Removing the selected tab leaves no tab selected here. The real TabLayout then selects
        /// the tab before it, or the new first tab.
        /// </summary>
        public void RemoveTab(Tab tab) { tabs.Remove(tab); Renumber(); if (tab.IsSelected) SelectedTabPosition = -1; }
        public void RemoveAllTabs() { tabs.Clear(); SelectedTabPosition = -1; }
        void Renumber() { for (int i = 0; i < tabs.Count; i++) tabs[i].Position = i; }

        public void SelectTab(Tab tab)
        {
            var old = GetTabAt(SelectedTabPosition);
            if (old == tab)
            {
                if (tab == null) return;
                foreach (var l in listeners.ToArray()) l.OnTabReselected(tab);
                TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                return;
            }
            if (old != null) { foreach (var l in listeners.ToArray()) l.OnTabUnselected(old); TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old)); }
            SelectedTabPosition = tab?.Position ?? -1;
            if (tab == null) return;
            foreach (var l in listeners.ToArray()) l.OnTabSelected(tab);
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            if (pager != null && pager.CurrentItem != tab.Position) pager.CurrentItem = tab.Position;
        }

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager) => SetupWithViewPager(viewPager, true);
        /// <summary>With autoRefresh the tabs are made again whenever the adapter tells its data changed.</summary>
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager, bool autoRefresh)
        {
            pager = viewPager;
            observed?.UnregisterDataSetObserver(adapterObserver);
            observed = autoRefresh ? viewPager?.Adapter : null;
            observed?.RegisterDataSetObserver(adapterObserver ??= new AdapterObserver(this));
            PopulateFromPagerAdapter();
            if (viewPager?.Adapter == null) return;
            viewPager.PageSelected += (s, e) => { if (pager == viewPager && e.Position != SelectedTabPosition) SelectTab(GetTabAt(e.Position)); };
        }

        AndroidX.ViewPager.Widget.PagerAdapter observed;
        AdapterObserver adapterObserver;

        void PopulateFromPagerAdapter()
        {
            RemoveAllTabs();
            if (pager?.Adapter == null) return;
            for (int i = 0; i < pager.Adapter.Count; i++) AddTab(NewTab().SetText(pager.Adapter.GetPageTitle(i)), false);
            if (tabs.Count > 0) SelectTab(GetTabAt(Math.Min(pager.CurrentItem, tabs.Count - 1)));
        }

        sealed class AdapterObserver : global::Android.Database.DataSetObserver
        {
            readonly TabLayout owner;
            public AdapterObserver(TabLayout owner) { this.owner = owner; }
            public override void OnChanged() => owner.PopulateFromPagerAdapter();
        }

        /// <summary>The view of one tab; a click selects it.</summary>
        public sealed class TabView : LinearLayout
        {
            internal TabView(Context context, Tab tab) : base(context) { Tab = tab; Clickable = true; Click += (s, e) => tab.Select(); }
            public Tab Tab { get; }
        }

        public sealed class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            internal Tab(TabLayout parent) { this.parent = parent; }
            public int Position { get; internal set; } = -1;
            public string Text { get; private set; }
            public Java.Lang.ICharSequence TextFormatted => Text == null ? null : new Java.Lang.String(Text);
            public Drawable Icon { get; private set; }
            public global::Android.Views.View CustomView { get; private set; }
            public Java.Lang.Object Tag { get; set; }
            public string ContentDescription { get; private set; }
            public bool IsSelected => parent.SelectedTabPosition == Position && Position >= 0;
            public TabLayout Parent => parent;
            TabView view;
            public TabView View => view ??= new TabView(parent.Context, this);
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetText(int resId) { Text = parent.Context.GetString(resId); return this; }
            public Tab SetText(Java.Lang.ICharSequence text) { Text = text?.ToString(); return this; }
            public Tab SetIcon(Drawable icon) { Icon = icon; return this; }
            public Tab SetIcon(int resId) { Icon = resId == 0 ? null : parent.Context.GetDrawable(resId); return this; }
            public Tab SetCustomView(global::Android.Views.View view) { CustomView = view; return this; }
            public Tab SetCustomView(int layoutResId) { CustomView = LayoutInflater.From(parent.Context).Inflate(layoutResId, null); return this; }
            public Tab SetContentDescription(string description) { ContentDescription = description; return this; }
            public void Select() => parent.SelectTab(this);
        }

        public interface IOnTabSelectedListener : IJavaObject
        {
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
            void OnTabReselected(Tab tab);
        }

        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public class TabUnselectedEventArgs : EventArgs { public TabUnselectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public class TabReselectedEventArgs : EventArgs { public TabReselectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
    }

    public class TabItem : global::Android.Views.View
    {
        public TabItem(Context context) : base(context) { }
        public TabItem(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.BottomSheet
{
    /// <summary>A bottom sheet's state; changing it tells the callbacks and shows or hides the sheet.</summary>
    public class BottomSheetBehavior : CoordinatorLayout.Behavior
    {
        public const int StateDragging = 1, StateSettling = 2, StateExpanded = 3, StateCollapsed = 4, StateHidden = 5, StateHalfExpanded = 6, PeekHeightAuto = -1;
        readonly List<BottomSheetCallback> callbacks = new();
        global::Android.Views.View sheet;
        int state = StateCollapsed;

        public BottomSheetBehavior() { }
        /// <summary>From a layout: app:behavior_hideable and app:behavior_skipCollapsed.</summary>
        public BottomSheetBehavior(Context context, global::Android.Util.IAttributeSet attrs)
        {
            Hideable = attrs?.GetAttributeValue(null, "behavior_hideable") == "true";
            SkipCollapsed = attrs?.GetAttributeValue(null, "behavior_skipCollapsed") == "true";
        }

        public static BottomSheetBehavior From(global::Android.Views.View view)
        {
            if (view.LayoutParameters is not CoordinatorLayout.LayoutParams lp) throw new Java.Lang.IllegalArgumentException("The view is not a child of CoordinatorLayout");
            if (lp.Behavior is not BottomSheetBehavior b) throw new Java.Lang.IllegalArgumentException("The view is not associated with BottomSheetBehavior");
            b.sheet = view;
            return b;
        }

        /// <summary>Its parent lays the sheet out: from then on the behavior knows it, as From() tells it.</summary>
        public override bool OnLayoutChild(AndroidX.CoordinatorLayout.Widget.CoordinatorLayout parent, Java.Lang.Object child, int layoutDirection)
        {
            sheet = (global::Android.Views.View)child;
            return false;
        }

        public int PeekHeight { get; set; } = PeekHeightAuto;
        public bool Hideable { get; set; }
        public bool SkipCollapsed { get; set; }

        public int State
        {
            get => state;
            set
            {
                // StateDragging and StateSettling are accepted here as any other value, while the
                // real setter throws IllegalArgumentException for both.
                if (value == StateHidden && !Hideable) throw new Java.Lang.IllegalArgumentException("Illegal state argument: " + value);
                if (value == StateCollapsed && SkipCollapsed && Hideable && state == StateExpanded) value = StateHidden;
                if (state == value) return;
                // The new state applies at once, and callbacks get only that state. Once the sheet
                // is laid out, the real behavior animates to it and reports StateSettling first.
                state = value;
                if (sheet != null) sheet.Visibility = value == StateHidden ? ViewStates.Gone : ViewStates.Visible;
                foreach (var c in callbacks.ToArray()) c.OnStateChanged(sheet, value);
            }
        }

        public void AddBottomSheetCallback(BottomSheetCallback callback) => callbacks.Add(callback);

        /// <summary>A drag reported by the host runner (slideOffset from -1 hidden to 1 expanded).</summary>
        public void DispatchSlide(float slideOffset) { foreach (var c in callbacks.ToArray()) c.OnSlide(sheet, slideOffset); }

        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            public abstract void OnStateChanged(global::Android.Views.View bottomSheet, int newState);
            public abstract void OnSlide(global::Android.Views.View bottomSheet, float slideOffset);
        }
    }

    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
        public BottomSheetDialog(Context context, int theme) : base(context, theme) { }
        public BottomSheetBehavior Behavior { get; } = new BottomSheetBehavior { Hideable = true };
    }

    public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        public override global::Android.App.Dialog OnCreateDialog(global::Android.OS.Bundle savedInstanceState) => new BottomSheetDialog(RequireContext(), Theme);
    }
}

namespace Google.Android.Material.Button
{
    public class MaterialButton : AndroidX.AppCompat.Widget.AppCompatButton
    {
        public MaterialButton(Context context) : base(context) { }
        public MaterialButton(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public MaterialButton(Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected MaterialButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Drawable Icon { get; set; }
        public ColorStateList RippleColor { get; set; }
        public ColorStateList StrokeColor { get; set; }
        public int StrokeWidth { get; set; }
        public int CornerRadius { get; set; }
        public void SetIconResource(int iconResourceId) => Icon = iconResourceId == 0 ? null : Context.GetDrawable(iconResourceId);
    }

    public class MaterialButtonToggleGroup : LinearLayout
    {
        public MaterialButtonToggleGroup(Context context) : base(context) { }
        public MaterialButtonToggleGroup(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public int CheckedButtonId { get; private set; } = -1;
        public bool SingleSelection { get; set; }
        /// <summary>
        /// Only records the id: no child button's checked state changes. The real group checks that
        /// button, unchecks the others in single selection, and tells its listeners.
        /// </summary>
        public void Check(int id) => CheckedButtonId = id;
    }
}

namespace Google.Android.Material.Snackbar
{
    /// <summary>A snackbar: text, action and callbacks; showing records it as the shown one until it is dismissed, replaced or times out.</summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
        public const int AnimationModeFade = 1, AnimationModeSlide = 0;
        readonly List<BaseCallback> callbacks = new();
        public static Snackbar Current { get; private set; }

        Snackbar(global::Android.Views.View parent, string text, int duration)
        {
            ParentView = parent; Text = text; Duration = duration;
            // as on Android, the bar's view comes with the layout params of the parent it is shown in (margins)
            View = new FrameLayout(parent.Context) { LayoutParameters = new FrameLayout.LayoutParams(-1, -2) };
        }

        public static Snackbar Make(global::Android.Views.View view, string text, int duration) => new Snackbar(view, text, duration);
        public static Snackbar Make(global::Android.Views.View view, Java.Lang.ICharSequence text, int duration) => new Snackbar(view, text?.ToString(), duration);
        public static Snackbar Make(global::Android.Views.View view, int resId, int duration) => new Snackbar(view, view.Context.GetString(resId), duration);

        public global::Android.Views.View ParentView { get; }
        public global::Android.Views.View View { get; }
        public string Text { get; private set; }
        public int Duration { get; private set; }
        public string ActionText { get; private set; }
        public int AnimationMode { get; private set; }
        public global::Android.Views.View AnchorView { get; private set; }
        public bool IsShown => Current == this;
        Action<global::Android.Views.View> action;

        public Snackbar SetText(string text) { Text = text; return this; }
        public Snackbar SetDuration(int duration) { Duration = duration; return this; }
        public Snackbar SetAnimationMode(int mode) { AnimationMode = mode; return this; }
        public Snackbar SetAnchorView(global::Android.Views.View anchor) { AnchorView = anchor; return this; }
        public Snackbar SetAnchorView(int anchorViewId) { AnchorView = ParentView.RootView.FindViewById(anchorViewId); return this; }
        /// <summary>
        /// This setter and the next two colour setters ignore their argument and only return the
        /// bar. The real ones recolour the action or message text.
        /// </summary>
        public Snackbar SetActionTextColor(global::Android.Graphics.Color color) => this;
        public Snackbar SetActionTextColor(ColorStateList colors) => this;
        public Snackbar SetTextColor(global::Android.Graphics.Color color) => this;
        /// <summary>
        /// Empty text or a null handler is kept as given. The real snackbar hides its action button
        /// in either case.
        /// </summary>
        public Snackbar SetAction(string text, Action<global::Android.Views.View> clickHandler) { ActionText = text; action = clickHandler; return this; }
        public Snackbar SetAction(int resId, Action<global::Android.Views.View> clickHandler) => SetAction(ParentView.Context.GetString(resId), clickHandler);
        public Snackbar SetAction(string text, global::Android.Views.View.IOnClickListener listener) => SetAction(text, v => listener.OnClick(v));
        public Snackbar AddCallback(BaseCallback callback) { callbacks.Add(callback); return this; }

        public void Show()
        {
            Current?.Dismiss(Callback.DismissEventConsecutive);
            Current = this;
            foreach (var c in callbacks.ToArray()) c.OnShown(this);
            // as Material's manager: a bar not indefinite times out on the main looper after its duration
            if (Duration != LengthIndefinite)
                new global::Android.OS.Handler(global::Android.OS.Looper.MainLooper).PostDelayed(() => Dismiss(Callback.DismissEventTimeout),
                    Duration == LengthShort ? 1500 : Duration == LengthLong ? 2750 : Duration);
        }

        public void Dismiss() => Dismiss(Callback.DismissEventManual);

        void Dismiss(int e)
        {
            if (Current != this) return;
            Current = null;
            foreach (var c in callbacks.ToArray()) c.OnDismissed(this, e);
        }

        /// <summary>A tap on the action, as the host runner delivers it.</summary>
        public void PerformAction() { if (action == null) return; action(View); Dismiss(Callback.DismissEventAction); }

        public abstract class BaseCallback : Java.Lang.Object
        {
            public virtual void OnShown(Java.Lang.Object transientBottomBar) { }
            public virtual void OnDismissed(Java.Lang.Object transientBottomBar, int e) { }
        }

        public class Callback : BaseCallback
        {
            public const int DismissEventSwipe = 0, DismissEventAction = 1, DismissEventTimeout = 2, DismissEventManual = 3, DismissEventConsecutive = 4;
            public virtual void OnShown(Snackbar sb) { }
            public virtual void OnDismissed(Snackbar transientBottomBar, int e) { }
            public override void OnShown(Java.Lang.Object transientBottomBar) => OnShown((Snackbar)transientBottomBar);
            public override void OnDismissed(Java.Lang.Object transientBottomBar, int e) => OnDismissed((Snackbar)transientBottomBar, e);
        }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public EditText EditText { get { for (int i = 0; i < ChildCount; i++) if (GetChildAt(i) is EditText e) return e; return null; } }
        public string Hint { get; set; }
        public string Error { get; set; }
    }

    public class TextInputEditText : AndroidX.AppCompat.Widget.AppCompatEditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public TextInputEditText(Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TextInputEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.Chip
{
    public class Chip : CheckBox
    {
        public Chip(Context context) : base(context) { }
        public Chip(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected Chip(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public event EventHandler CloseIconClick;
        public void PerformCloseIconClick() => CloseIconClick?.Invoke(this, EventArgs.Empty);
    }

    public class ChipGroup : ViewGroup
    {
        public ChipGroup(Context context) : base(context) { }
        public ChipGroup(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public bool SingleSelection { get; set; }
        public void Check(int id) { for (int i = 0; i < ChildCount; i++) if (GetChildAt(i) is Chip c) c.Checked = c.Id == id || (!SingleSelection && c.Checked); }
        public void ClearCheck() { for (int i = 0; i < ChildCount; i++) if (GetChildAt(i) is Chip c) c.Checked = false; }
    }
}

namespace Google.Android.Material.Dialog
{
    public class MaterialAlertDialogBuilder : AndroidX.AppCompat.App.AlertDialog.Builder
    {
        public MaterialAlertDialogBuilder(Context context) : base(context) { }
        public MaterialAlertDialogBuilder(Context context, int overrideThemeResId) : base(context, overrideThemeResId) { }
    }
}

namespace Google.Android.Material.Checkbox
{
    public class MaterialCheckBox : AndroidX.AppCompat.Widget.AppCompatCheckBox
    {
        public MaterialCheckBox(Context context) : base(context) { }
        public MaterialCheckBox(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView(Context context) : base(context) { Menu = new HostMenu(context); }
        public BottomNavigationView(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { Menu = new HostMenu(context); }
        public IMenu Menu { get; }
        /// <summary>
        /// Setting only stores the id. The real setter acts as a tap on that item, so it fires the
        /// selection or reselection listener.
        /// </summary>
        public int SelectedItemId { get; set; }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<ItemReselectedEventArgs> ItemReselected;
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        /// <summary>A tap on an item, as the host runner delivers it.</summary>
        public bool PerformItemSelected(IMenuItem item)
        {
            if (item.ItemId == SelectedItemId) { ItemReselected?.Invoke(this, new ItemReselectedEventArgs(item)); return true; }
            var e = new ItemSelectedEventArgs(true, item);
            ItemSelected?.Invoke(this, e);
            if (e.Handled) SelectedItemId = item.ItemId;
            return e.Handled;
        }

        public class ItemSelectedEventArgs : EventArgs { public ItemSelectedEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; } public bool Handled { get; set; } public IMenuItem Item { get; } }
        public class ItemReselectedEventArgs : EventArgs { public ItemReselectedEventArgs(IMenuItem item) { Item = item; } public IMenuItem Item { get; } }
    }
}

namespace Google.Android.Material.DatePicker
{
    public sealed class MaterialDatePicker : AndroidX.Fragment.App.DialogFragment
    {
        public long? Selection { get; private set; }
        public event EventHandler<long> PositiveButtonClick;
        public void Select(long selection) { Selection = selection; PositiveButtonClick?.Invoke(this, selection); Dismiss(); }

        public sealed class Builder : Java.Lang.Object
        {
            readonly MaterialDatePicker picker = new();
            public static Builder DatePicker() => new Builder();
            public Builder SetSelection(Java.Lang.Object selection) { if (selection is Java.Lang.Number n) picker.Selection = n.LongValue(); return this; }
            /// <summary>
            /// Both title setters ignore their argument. The real builder shows the text as the
            /// picker's title.
            /// </summary>
            public Builder SetTitleText(string text) => this;
            public Builder SetTitleText(int resId) => this;
            public MaterialDatePicker Build() => picker;
        }
    }
}

namespace Google.Android.Material.Color
{
    /// <summary>
    /// Has no members here. The real class offers methods such as applyToActivitiesIfAvailable.
    /// </summary>
    public static class DynamicColors
    {
    }

    public static class MaterialColors
    {
        public static int GetColor(global::Android.Views.View view, int colorAttributeResId)
        {
            var tv = new global::Android.Util.TypedValue();
            if (!view.Context.Theme.ResolveAttribute(colorAttributeResId, tv, true)) throw new Java.Lang.IllegalArgumentException("The attribute is not set in the current theme");
            return tv.Type == global::Android.Util.DataType.Reference ? view.Context.GetColor(tv.ResourceId).ToArgb() : tv.Data;
        }

        public static int GetColor(Context context, int colorAttributeResId, int defaultValue)
        {
            var tv = new global::Android.Util.TypedValue();
            return context.Theme.ResolveAttribute(colorAttributeResId, tv, true) ? (tv.Type == global::Android.Util.DataType.Reference ? context.GetColor(tv.ResourceId).ToArgb() : tv.Data) : defaultValue;
        }
    }
}


namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Shows and hides at once. The real button animates the change once it has been laid out.
        /// </summary>
        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;
    }
}
