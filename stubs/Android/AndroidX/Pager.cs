// Stands in for AndroidX ViewPager, ViewPager2, CoordinatorLayout, Preference, WebKit, Transitions,
// Browser, Biometric and WorkManager (AndroidX.*). Pagers keep their pages as children and their
// current item; work requests are recorded by the work manager, and the host runner runs them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1, PositionNone = -2;
        public const int POSITION_NONE = PositionNone;
        readonly List<Android.Database.DataSetObserver> observers = new();
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.UnsupportedOperationException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new Java.Lang.UnsupportedOperationException("Required method destroyItem was not overridden");
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
        public virtual IParcelable SaveState() => null;
        public virtual void RestoreState(IParcelable state, Java.Lang.ClassLoader loader) { }
        public void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => observers.Add(observer);
        public void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToArray()) o.OnChanged(); }
    }

    /// <summary>Pages made by the adapter for the current item and its neighbours (within the offscreen limit),
    /// first at the pager's first layout (the next turn of the main looper), as on Android; its saved state
    /// hands the adapter's state back to the adapter, so a fragment's new view finds its old pages.</summary>
    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0, ScrollStateDragging = 1, ScrollStateSettling = 2;
        PagerAdapter adapter;
        int current;
        bool laidOut, layoutPosted;
        SavedState restored;
        readonly Dictionary<int, Java.Lang.Object> items = new();
        readonly List<IOnPageChangeListener> listeners = new();
        readonly Observer observer;

        public ViewPager(Context context) : base(context) { observer = new Observer(this); }
        public ViewPager(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { observer = new Observer(this); }
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { observer = new Observer(this); }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;
        /// <summary>
        /// Any value is stored as given, so a limit below 1 makes the kept range narrower or empty
        /// in Populate; AndroidX clamps a limit below 1 to 1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) { adapter.UnregisterDataSetObserver(observer); DestroyAll(); }
                adapter = value;
                current = 0;
                if (adapter != null && restored != null) { adapter.RestoreState(restored.AdapterState, null); current = restored.Position; restored = null; }
                if (adapter != null) { adapter.RegisterDataSetObserver(observer); Populate(); }
                // Listeners are always given null as the old adapter here, while AndroidX passes
                // the adapter that was replaced.
                foreach (var l in adapterChangeListeners.ToArray()) l.OnAdapterChanged(this, null, value);
            }
        }

        readonly List<IOnAdapterChangeListener> adapterChangeListeners = new();

        public int CurrentItem { get => current; set => SetCurrentItem(value, false); }

        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0) return;
            item = Math.Clamp(item, 0, adapter.Count - 1);
            bool changed = item != current;
            current = item;
            Populate();
            RequestLayout();
            if (changed)
            {
                foreach (var l in listeners.ToArray()) l.OnPageSelected(item);
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener l) => listeners.Add(l);

        /// <summary>As ViewPager's: the pager takes the room it is given, whatever its pages hold, and each child is
        /// measured to exactly that room within the padding.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
            int w = MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasuredWidth - PaddingLeft - PaddingRight), MeasureSpecMode.Exactly);
            int h = MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasuredHeight - PaddingTop - PaddingBottom), MeasureSpecMode.Exactly);
            for (int i = 0; i < ChildCount; i++) if (GetChildAt(i).Visibility != ViewStates.Gone) GetChildAt(i).Measure(w, h);
        }

        /// <summary>As ViewPager's: page n lies n widths along, and the pager is scrolled to the current one.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int w = r - l;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                int page = Math.Max(0, PageOf(c));
                c.Layout(page * w + PaddingLeft, PaddingTop, page * w + PaddingLeft + c.MeasuredWidth, PaddingTop + c.MeasuredHeight);
            }
            ScrollTo(current * w, 0);
        }

        /// <summary>Which of the pages the adapter made for the pager a child is (-1: none): Android lays out only
        /// those (another child, such as a fragment added to the pager outside its pages, gets no room), and
        /// the host runner shows only those.</summary>
        public int PageOf(View child)
        {
            foreach (var kv in items) if (adapter.IsViewFromObject(child, kv.Value)) return kv.Key;
            return -1;
        }

        /// <summary>As ViewPager's: there is a page that way.</summary>
        public override bool CanScrollHorizontally(int direction) => adapter != null && (direction < 0 ? current > 0 : direction > 0 && current < adapter.Count - 1);

        float downX;
        bool dragging;
        float Dp => Resources.DisplayMetrics.Density;

        /// <summary>As ViewPager's: a finger moving sideways past the touch slop (8dp) drags the pager, not its page's views.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Down) { downX = ev.GetX(); dragging = false; }
            return dragging || ev.Action == MotionEventActions.Move && Math.Abs(downX - ev.GetX()) > 8 * Dp;
        }

        /// <summary>As ViewPager's: the drag, and on letting go after a swipe past the fling distance (25dp) the pager
        /// settles on the page that way (a short one settles back).</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (adapter == null || adapter.Count == 0) return false;
            float dx = downX - e.GetX();
            // A drag raises one scroll-state change and no OnPageScrolled events until release;
            // AndroidX reports scroll progress on every move. The release picks the target page by
            // distance alone, while AndroidX also needs a minimum fling velocity and otherwise
            // goes by how far the page has been scrolled.
            if (e.Action == MotionEventActions.Down) downX = e.GetX();
            else if (e.Action == MotionEventActions.Move && !dragging && Math.Abs(dx) > 8 * Dp) { dragging = true; DispatchPageScrollState(ScrollStateDragging); }
            else if (e.Action == MotionEventActions.Up && dragging)
            {
                dragging = false;
                DispatchPageScrollState(ScrollStateSettling);
                SetCurrentItem(Math.Abs(dx) > 25 * Dp ? current + Math.Sign(dx) : current, true);
                DispatchPageScrolled(current, 0, 0);
                DispatchPageScrollState(ScrollStateIdle);
            }
            return true;
        }

        void DestroyAll()
        {
            adapter.StartUpdate(this);
            foreach (var kv in items) adapter.DestroyItem(this, kv.Key, kv.Value);
            items.Clear();
            adapter.FinishUpdate(this);
        }

        void Populate()
        {
            if (!laidOut)
            {
                if (!layoutPosted) { layoutPosted = true; Post(() => { laidOut = true; if (adapter != null) Populate(); }); }
                return;
            }
            adapter.StartUpdate(this);
            int lo = Math.Max(0, current - OffscreenPageLimit), hi = Math.Min(adapter.Count - 1, current + OffscreenPageLimit);
            foreach (var k in new List<int>(items.Keys)) if (k < lo || k > hi) { adapter.DestroyItem(this, k, items[k]); items.Remove(k); }
            for (int i = lo; i <= hi; i++) if (!items.ContainsKey(i)) items[i] = adapter.InstantiateItem(this, i);
            if (items.TryGetValue(current, out var primary)) adapter.SetPrimaryItem(this, current, primary);
            adapter.FinishUpdate(this);
        }

        internal void DataSetChanged()
        {
            // As Android's: a page the adapter drops is destroyed, a page it moves goes to its new position (the current one too).
            var kept = new Dictionary<int, Java.Lang.Object>();
            var newCurrent = current;
            foreach (var (k, o) in items)
            {
                var pos = adapter.GetItemPosition(o);
                if (pos == PagerAdapter.PositionNone) { adapter.DestroyItem(this, k, o); continue; }
                if (pos != PagerAdapter.PositionUnchanged && k == current) newCurrent = pos;
                kept[pos == PagerAdapter.PositionUnchanged ? k : pos] = o;
            }
            items.Clear();
            foreach (var (k, o) in kept) items[k] = o;
            if (adapter.Count > 0) current = Math.Clamp(newCurrent, 0, adapter.Count - 1);
            Populate();
        }

        protected override IParcelable OnSaveInstanceState() => new SavedState { Position = current, AdapterState = adapter?.SaveState() };

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is not SavedState s) return;
            if (adapter == null) { restored = s; return; }
            adapter.RestoreState(s.AdapterState, null);
            SetCurrentItem(s.Position, false);
        }

        sealed class SavedState : Java.Lang.Object, IParcelable
        {
            public int Position;
            public IParcelable AdapterState;
        }

        public void DispatchPageScrolled(int position, float offset, int offsetPixels)
        {
            foreach (var l in listeners.ToArray()) l.OnPageScrolled(position, offset, offsetPixels);
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(position, offset, offsetPixels));
        }

        public void DispatchPageScrollState(int state)
        {
            foreach (var l in listeners.ToArray()) l.OnPageScrollStateChanged(state);
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(state));
        }

        sealed class Observer : Android.Database.DataSetObserver
        {
            readonly ViewPager pager;
            public Observer(ViewPager pager) { this.pager = pager; }
            public override void OnChanged() => pager.DataSetChanged();
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }

        public interface IOnAdapterChangeListener : IJavaObject { void OnAdapterChanged(ViewPager viewPager, PagerAdapter oldAdapter, PagerAdapter newAdapter); }

        public class PageSelectedEventArgs : EventArgs { public PageSelectedEventArgs(int position) { Position = position; } public int Position { get; } }
        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels) { Position = position; PositionOffset = positionOffset; PositionOffsetPixels = positionOffsetPixels; }
            public int Position { get; } public float PositionOffset { get; } public int PositionOffsetPixels { get; }
        }
        public class PageScrollStateChangedEventArgs : EventArgs { public PageScrollStateChangedEventArgs(int state) { State = state; } public int State { get; } }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}

namespace Java.Lang
{
    public class UnsupportedOperationException : RuntimeException
    {
        public UnsupportedOperationException() { }
        public UnsupportedOperationException(string message) : base(message) { }
    }

    public class ClassLoader : Object { }
}

namespace AndroidX.Fragment.App
{
    using AndroidX.ViewPager.Widget;

    /// <summary>Pages are fragments added to (attached/detached in) the pager's container.</summary>
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0, BehaviorResumeOnlyCurrentFragment = 1;
        readonly FragmentManager manager;
        FragmentTransaction tx;
        Fragment primary;

        protected FragmentPagerAdapter(FragmentManager fm) : this(fm, BehaviorSetUserVisibleHint) { }
        /// <summary>
        /// The behavior argument is ignored, so only menu visibility follows the primary page;
        /// AndroidX also sets the user-visible hint, or with BehaviorResumeOnlyCurrentFragment caps
        /// the other pages' fragments at STARTED and resumes only the primary one.
        /// </summary>
        protected FragmentPagerAdapter(FragmentManager fm, int behavior) { manager = fm; }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;
        static string Name(int viewId, long id) => "android:switcher:" + viewId + ":" + id;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            tx ??= manager.BeginTransaction();
            var name = Name(container.Id, GetItemId(position));
            var f = manager.FindFragmentByTag(name);
            if (f != null) tx.Attach(f);
            else { f = GetItem(position); tx.Add(container.Id, f, name); }
            if (f != primary) f.SetMenuVisibility(false);
            return f;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { tx ??= manager.BeginTransaction(); tx.Detach((Fragment)@object); }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var f = (Fragment)@object;
            if (f == primary) return;
            primary?.SetMenuVisibility(false);
            f?.SetMenuVisibility(true);
            primary = f;
        }

        public override void FinishUpdate(ViewGroup container) { if (tx != null) { tx.CommitNowAllowingStateLoss(); tx = null; } }
        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    public abstract class FragmentStatePagerAdapter : PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0, BehaviorResumeOnlyCurrentFragment = 1;
        readonly FragmentManager manager;
        readonly List<Fragment> fragments = new();
        FragmentTransaction tx;
        Fragment primary;

        protected FragmentStatePagerAdapter(FragmentManager fm) : this(fm, 0) { }
        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) { manager = fm; }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (position < fragments.Count && fragments[position] != null) return fragments[position];
            tx ??= manager.BeginTransaction();
            var f = GetItem(position);
            while (fragments.Count <= position) fragments.Add(null);
            fragments[position] = f;
            if (f != primary) f.SetMenuVisibility(false);
            tx.Add(container.Id, f);
            return f;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            tx ??= manager.BeginTransaction();
            // No fragment state is saved when a page is removed, and SaveState stays null, so a
            // page made again by GetItem starts fresh; AndroidX saves each removed fragment's
            // state and gives it back when the page returns.
            if (position < fragments.Count) fragments[position] = null;
            tx.Remove((Fragment)@object);
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var f = (Fragment)@object;
            if (f == primary) return;
            primary?.SetMenuVisibility(false);
            f?.SetMenuVisibility(true);
            primary = f;
        }

        public override void FinishUpdate(ViewGroup container) { if (tx != null) { tx.CommitNowAllowingStateLoss(); tx = null; } }
        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}

namespace AndroidX.ViewPager2.Widget
{
    public sealed class ViewPager2 : ViewGroup
    {
        public const int OrientationHorizontal = 0, OrientationVertical = 1;
        readonly AndroidX.RecyclerView.Widget.RecyclerView recycler;
        readonly List<OnPageChangeCallback> callbacks = new();
        int current;

        public ViewPager2(Context context) : base(context) { recycler = new AndroidX.RecyclerView.Widget.RecyclerView(context); AddView(recycler); }
        public ViewPager2(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { recycler = new AndroidX.RecyclerView.Widget.RecyclerView(context); AddView(recycler); }

        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter { get => recycler.GetAdapter(); set { recycler.SetAdapter(value); current = 0; } }
        public int Orientation { get; set; }
        public int OffscreenPageLimit { get; set; } = -1;
        public int CurrentItem { get => current; set => SetCurrentItem(value, true); }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            var count = Adapter?.ItemCount ?? 0;
            if (count == 0) return;
            item = Math.Clamp(item, 0, count - 1);
            if (item == current) return;
            current = item;
            RequestLayout();
            // Only OnPageSelected is raised; AndroidX also reports scroll-state and
            // scroll-progress changes for a programmatic change of page.
            foreach (var c in callbacks.ToArray()) c.OnPageSelected(item);
        }

        /// <summary>The pages lie side by side in the recycler view, scrolled to the current one.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { base.OnLayout(changed, l, t, r, b); recycler.ScrollTo(current * recycler.Width, 0); }


        public abstract class OnPageChangeCallback : Java.Lang.Object
        {
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public virtual void OnPageSelected(int position) { }
            public virtual void OnPageScrollStateChanged(int state) { }
        }
    }
}

namespace AndroidX.ViewPager2.Adapter
{
    using AndroidX.Fragment.App;
    using AndroidX.RecyclerView.Widget;

    /// <summary>Each page is a fragment placed in its holder's frame.</summary>
    public abstract class FragmentStateAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        readonly FragmentManager manager;
        /// <summary>
        /// Fragments are created once per item id and kept; none is removed or has its state saved
        /// when its holder is recycled, unlike AndroidX, which removes fragments whose items go out
        /// of range.
        /// </summary>
        readonly Dictionary<long, Fragment> fragments = new();

        protected FragmentStateAdapter(FragmentActivity activity) : this(activity.SupportFragmentManager) { }
        protected FragmentStateAdapter(Fragment fragment) : this(fragment.ChildFragmentManager) { }
        protected FragmentStateAdapter(FragmentManager fragmentManager, AndroidX.Lifecycle.Lifecycle lifecycle) : this(fragmentManager) { }
        FragmentStateAdapter(FragmentManager fragmentManager) { manager = fragmentManager; HasStableIds = true; }

        public abstract Fragment CreateFragment(int position);
        public override long GetItemId(int position) => position;

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            => new FragmentViewHolder(new Android.Widget.FrameLayout(parent.Context) { Id = View.GenerateViewId() });

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var id = GetItemId(position);
            if (!fragments.TryGetValue(id, out var f)) { f = CreateFragment(position); fragments[id] = f; }
            var frame = (ViewGroup)holder.ItemView;
            if (!f.IsAdded) manager.BeginTransaction().Add(frame.Id, f, "f" + id).CommitNowAllowingStateLoss();
        }

        public sealed class FragmentViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
        {
            public FragmentViewHolder(View itemView) : base(itemView) { }
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected CoordinatorLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>Children stack as in a FrameLayout; each shown child's behavior is then told of its layout, as Android's onLayoutChild.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // The Behavior's return value is ignored, since every child is already laid out by the
            // base before OnLayoutChild runs, and the layout direction is always 0; in AndroidX a
            // Behavior returning true replaces the default layout of that child, and the real
            // layout direction is passed.
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is { Visibility: not ViewStates.Gone, LayoutParameters: LayoutParams { Behavior: { } behavior } } c) behavior.OnLayoutChild(this, c, 0);
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public Behavior Behavior { get; set; }
            public GravityFlags Gravity { get; set; }
        }

        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior() { }
            protected Behavior(Context context, Android.Util.IAttributeSet attrs) { }
            protected Behavior(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, int axes, int type) => OnStartNestedScroll(coordinatorLayout, child, directTargetChild, target, axes);
            public virtual bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, int axes) => false;
            public virtual bool OnInterceptTouchEvent(CoordinatorLayout parent, Java.Lang.Object child, MotionEvent ev) => false;
            public virtual bool OnLayoutChild(CoordinatorLayout parent, Java.Lang.Object child, int layoutDirection) => false;
            public virtual bool OnTouchEvent(CoordinatorLayout parent, Java.Lang.Object child, MotionEvent ev) => false;
        }
    }
}

namespace AndroidX.Preference
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}

namespace AndroidX.WebKit
{
    public abstract class WebResourceErrorCompat : Java.Lang.Object
    {
        public abstract int ErrorCode { get; }
        public abstract Java.Lang.ICharSequence Description { get; }
    }

    public class WebViewClientCompat : Android.Webkit.WebViewClient
    {
        /// <summary>The platform's error is handed to the compat form, as AndroidX does.</summary>
        public override void OnReceivedError(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request, Android.Webkit.WebResourceError error)
            => OnReceivedError(view, request, new ErrorCompat(error));
        sealed class ErrorCompat : WebResourceErrorCompat
        {
            readonly Android.Webkit.WebResourceError error;
            public ErrorCompat(Android.Webkit.WebResourceError error) => this.error = error;
            public override int ErrorCode => (int)error.ErrorCode;
            public override Java.Lang.ICharSequence Description => error.Description;
        }
        public virtual void OnReceivedError(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request, WebResourceErrorCompat error) { }
        public virtual void OnReceivedHttpError(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request, Android.Webkit.WebResourceResponse errorResponse) { }
    }
}

namespace AndroidX.Transitions
{
    public abstract class Transition : Java.Lang.Object
    {
        public long Duration { get; private set; } = -1;
        public Transition SetDuration(long duration) { Duration = duration; return this; }
        /// <summary>
        /// The interpolator and, for Fade, the fading mode are ignored here; AndroidX keeps them on
        /// the transition.
        /// </summary>
        public Transition SetInterpolator(Android.Animation.ITimeInterpolator interpolator) => this;
    }

    public class Fade : Transition { public Fade() { } public Fade(int fadingMode) { } public const int In = 1, Out = 2; }
    public class Slide : Transition { public Slide() { } public Slide(int slideEdge) { SlideEdge = slideEdge; } public int SlideEdge { get; set; } = 80; }
    public class TransitionSet : Transition
    {
        readonly List<Transition> transitions = new();
    }

}

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent : Java.Lang.Object
    {
        CustomTabsIntent(Intent intent) { Intent = intent; }
        public Intent Intent { get; }
        public void LaunchUrl(Context context, Android.Net.Uri url) { Intent.SetData(url); context.StartActivity(Intent); }

        public class Builder : Java.Lang.Object
        {
            readonly Intent intent = new Intent(Intent.ActionView);
            public Builder SetShowTitle(bool showTitle) => this;
            public CustomTabsIntent Build() => new CustomTabsIntent(intent);
        }
    }
}

namespace AndroidX.Biometric
{
    /// <summary>The host has no biometric hardware.</summary>
    public class BiometricManager : Java.Lang.Object
    {
        public const int BiometricSuccess = 0, BiometricErrorHwUnavailable = 1, BiometricErrorNoneEnrolled = 11, BiometricErrorNoHardware = 12;
        BiometricManager() { }
        public static BiometricManager From(Context context) => new BiometricManager();
        public int CanAuthenticate() => BiometricErrorNoHardware;
        /// <summary>
        /// The authenticators argument is ignored and the answer is fixed; AndroidX checks the
        /// device for the requested authenticator types.
        /// </summary>
        public int CanAuthenticate(int authenticators) => BiometricErrorNoHardware;

    }

    public class BiometricPrompt : Java.Lang.Object
    {
        public const int ErrorHwUnavailable = 1, ErrorCanceled = 5, ErrorNegativeButton = 13, ErrorUserCanceled = 10, ErrorNoBiometrics = 11, ErrorHwNotPresent = 12;
        readonly AuthenticationCallback callback;
        public BiometricPrompt(AndroidX.Fragment.App.FragmentActivity activity, Java.Util.Concurrent.IExecutor executor, AuthenticationCallback callback) { this.callback = callback; }
        public BiometricPrompt(AndroidX.Fragment.App.Fragment fragment, Java.Util.Concurrent.IExecutor executor, AuthenticationCallback callback) { this.callback = callback; }
        public BiometricPrompt(AndroidX.Fragment.App.FragmentActivity activity, AuthenticationCallback callback) { this.callback = callback; }

        /// <summary>Without biometric hardware the prompt fails at once with ErrorHwNotPresent.</summary>
        public void Authenticate(PromptInfo info) => new Handler(Looper.MainLooper).Post(() => callback.OnAuthenticationError(ErrorHwNotPresent, new Java.Lang.String("No biometric hardware")));

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString) { }
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
            public virtual void OnAuthenticationFailed() { }
        }

        public class AuthenticationResult : Java.Lang.Object { public int AuthenticationType => 2; }

        public class PromptInfo : Java.Lang.Object
        {
            public string Title { get; private set; }
            public class Builder : Java.Lang.Object
            {
                readonly PromptInfo info = new();
                public Builder SetTitle(string title) { info.Title = title; return this; }
                public Builder SetSubtitle(string subtitle) => this;
                public Builder SetDescription(string description) => this;
                public Builder SetNegativeButtonText(string negativeButtonText) => this;
                /// <summary>
                /// Subtitle, description and negative button text are dropped, and Build never
                /// checks them; AndroidX throws from Build when the negative button text is missing
                /// and device credentials are not allowed.
                /// </summary>
                public PromptInfo Build() => info;
            }
        }
    }
}

namespace AndroidX.Work
{
    public enum ExistingWorkPolicyKind { Replace, Keep, Append, AppendOrReplace }

    public sealed class ExistingWorkPolicy : Java.Lang.Object
    {
        ExistingWorkPolicy(ExistingWorkPolicyKind kind) { Kind = kind; }
        public ExistingWorkPolicyKind Kind { get; }
        public static ExistingWorkPolicy Replace { get; } = new(ExistingWorkPolicyKind.Replace);
        public static ExistingWorkPolicy Keep { get; } = new(ExistingWorkPolicyKind.Keep);
        public static ExistingWorkPolicy Append { get; } = new(ExistingWorkPolicyKind.Append);
        public static ExistingWorkPolicy AppendOrReplace { get; } = new(ExistingWorkPolicyKind.AppendOrReplace);
    }

    public sealed class ExistingPeriodicWorkPolicy : Java.Lang.Object
    {
        ExistingPeriodicWorkPolicy(ExistingWorkPolicyKind kind) { Kind = kind; }
        public ExistingWorkPolicyKind Kind { get; }
        public static ExistingPeriodicWorkPolicy Replace { get; } = new(ExistingWorkPolicyKind.Replace);
        public static ExistingPeriodicWorkPolicy Keep { get; } = new(ExistingWorkPolicyKind.Keep);
        /// <summary>
        /// Update is stored as AppendOrReplace, so the manager removes the existing periodic entry
        /// and enqueues the new one with a fresh due time; AndroidX updates the existing work in
        /// place and keeps its schedule.
        /// </summary>
        public static ExistingPeriodicWorkPolicy Update { get; } = new(ExistingWorkPolicyKind.AppendOrReplace);
    }

    public sealed class WorkerParameters : Java.Lang.Object
    {
        public WorkerParameters(Java.Util.UUID id, IReadOnlyCollection<string> tags) { Id = id; Tags = tags; }
        public Java.Util.UUID Id { get; }
        public IReadOnlyCollection<string> Tags { get; }
        public Data InputData { get; init; } = new Data();
        public int RunAttemptCount { get; init; }
    }

    public sealed class Data : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new();
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue) => values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public class Builder : Java.Lang.Object
        {
            readonly Data data = new();
            public Builder PutString(string key, string value) { data.values[key] = value; return this; }
            public Builder PutInt(string key, int value) { data.values[key] = value; return this; }
            public Builder PutBoolean(string key, bool value) { data.values[key] = value; return this; }
            public Data Build() => data;
        }
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context context, WorkerParameters workerParams) { ApplicationContext = context; Parameters = workerParams; }
        protected ListenableWorker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Context ApplicationContext { get; }
        public WorkerParameters Parameters { get; }
        public Java.Util.UUID Id => Parameters.Id;
        public Data InputData => Parameters.InputData;
        public int RunAttemptCount => Parameters.RunAttemptCount;
        public bool IsStopped { get; private set; }
        public virtual void OnStopped() { }
        internal void Stop() { IsStopped = true; OnStopped(); }

        public abstract class Result : Java.Lang.Object
        {
            public static Result InvokeSuccess() => new Success();
            /// <summary>
            /// The output data is dropped here; AndroidX keeps it on the success result for later
            /// readers of the work's output.
            /// </summary>
            public static Result InvokeSuccess(Data outputData) => new Success();
            public static Result InvokeFailure() => new Failure();
            public sealed class Success : Result { }
            public sealed class Failure : Result { }
            public sealed class Retry : Result { }
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }
        protected Worker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract Result DoWork();
    }

    public abstract class WorkRequest : Java.Lang.Object
    {
        internal WorkRequest(Type workerType) { WorkerType = workerType; }
        public Java.Util.UUID Id { get; } = Java.Util.UUID.RandomUUID();
        public Type WorkerType { get; }
        public HashSet<string> Tags { get; } = new();
        public TimeSpan InitialDelay { get; internal set; }
        public Constraints Constraints { get; internal set; }
        public Data InputData { get; internal set; } = new Data();

        public abstract class Builder : Java.Lang.Object
        {
            protected internal WorkRequest Request;
            public Builder AddTag(string tag) { Request.Tags.Add(tag); return this; }
            public Builder SetInitialDelay(TimeSpan delay) { Request.InitialDelay = delay; return this; }
            public Builder SetInitialDelay(long duration, Java.Util.Concurrent.TimeUnit unit) { Request.InitialDelay = TimeSpan.FromMilliseconds(unit.ToMillis(duration)); return this; }
            public Builder SetInputData(Data data) { Request.InputData = data; return this; }
            /// <summary>
            /// Each Build returns the same request object with the same Id; AndroidX builds a new
            /// request and gives the builder a new id after every Build, so two builds make two
            /// separate pieces of work.
            /// </summary>
            public WorkRequest Build() => Request;
        }
    }

    public sealed class OneTimeWorkRequest : WorkRequest
    {
        OneTimeWorkRequest(Type workerType) : base(workerType) { }
        public static OneTimeWorkRequest From<T>() where T : ListenableWorker => new OneTimeWorkRequest(typeof(T));

        public new sealed class Builder : WorkRequest.Builder
        {
            public Builder(Type workerType) { Request = new OneTimeWorkRequest(workerType); }
            public static Builder From<T>() where T : ListenableWorker => new Builder(typeof(T));
        }
    }

    public sealed class PeriodicWorkRequest : WorkRequest
    {
        PeriodicWorkRequest(Type workerType, TimeSpan interval) : base(workerType) { RepeatInterval = interval; }
        public TimeSpan RepeatInterval { get; }

        public new sealed class Builder : WorkRequest.Builder
        {
            public Builder(Type workerType, TimeSpan repeatInterval) { Request = new PeriodicWorkRequest(workerType, repeatInterval); }
            public static Builder From<T>(TimeSpan repeatInterval) where T : ListenableWorker => new Builder(typeof(T), repeatInterval);
            public static Builder From<T>(long repeatInterval, Java.Util.Concurrent.TimeUnit unit) where T : ListenableWorker => new Builder(typeof(T), TimeSpan.FromMilliseconds(unit.ToMillis(repeatInterval)));
        }
    }

    public sealed class Constraints : Java.Lang.Object
    {
        public NetworkType RequiredNetworkType { get; private set; } = NetworkType.NotRequired;
        public class Builder : Java.Lang.Object
        {
            readonly Constraints c = new();
            public Constraints Build() => c;
        }
    }

    public sealed class NetworkType : Java.Lang.Object
    {
        NetworkType(string name) { Name = name; }
        public string Name { get; }
        public static NetworkType NotRequired { get; } = new("NOT_REQUIRED");
        public static NetworkType Connected { get; } = new("CONNECTED");
    }

    public interface IOperation : IJavaObject { }

    public sealed class WorkInfo : Java.Lang.Object
    {
        public WorkInfo(Java.Util.UUID id, State state, ICollection<string> tags) { Id = id; CurrentState = state; Tags = tags; }
        public Java.Util.UUID Id { get; }
        public State CurrentState { get; }
        public ICollection<string> Tags { get; }
        public enum State { Enqueued, Running, Succeeded, Failed, Blocked, Cancelled }
    }
    sealed class DoneOperation : Java.Lang.Object, IOperation { }

    /// <summary>Keeps enqueued work (unique names and tags); the host runner runs what is due.</summary>
    public class WorkManager : Java.Lang.Object
    {
        static readonly WorkManager instance = new();
        public static WorkManager GetInstance(Context context) => instance;
        public static WorkManager Instance => instance;
        public readonly List<(string UniqueName, WorkRequest Request, DateTime DueAt)> Enqueued = new();

        IOperation Add(string name, WorkRequest request, bool keepExisting)
        {
            lock (Enqueued)
            {
                if (name != null)
                {
                    if (keepExisting && Enqueued.Exists(e => e.UniqueName == name)) return new DoneOperation();
                    Enqueued.RemoveAll(e => e.UniqueName == name);
                }
                Enqueued.Add((name, request, DateTime.UtcNow + request.InitialDelay));
            }
            return new DoneOperation();
        }

        public IOperation Enqueue(WorkRequest request) => Add(null, request, false);
        public IOperation Enqueue(IList<WorkRequest> requests) { foreach (var r in requests) Add(null, r, false); return new DoneOperation(); }
        /// <summary>
        /// Only Keep is told apart here; Append and AppendOrReplace replace the existing entry as
        /// Replace does, while AndroidX chains the new work after the existing work with that name.
        /// </summary>
        public IOperation EnqueueUniqueWork(string uniqueWorkName, ExistingWorkPolicy policy, OneTimeWorkRequest work) => Add(uniqueWorkName, work, policy.Kind == ExistingWorkPolicyKind.Keep);
        public IOperation EnqueueUniqueWork(string uniqueWorkName, ExistingWorkPolicy policy, WorkRequest work) => Add(uniqueWorkName, work, policy.Kind == ExistingWorkPolicyKind.Keep);
        public IOperation EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy policy, PeriodicWorkRequest work) => Add(uniqueWorkName, work, policy.Kind == ExistingWorkPolicyKind.Keep);
        /// <summary>
        /// Cancelled work is removed outright, so GetWorkInfosByTag no longer lists it; AndroidX
        /// keeps it and reports it as Cancelled.
        /// </summary>
        public IOperation CancelAllWorkByTag(string tag) { lock (Enqueued) Enqueued.RemoveAll(e => e.Request.Tags.Contains(tag)); return new DoneOperation(); }
        /// <summary>The enqueued work with the tag, as work infos (answered at once).</summary>
        public Java.Util.Concurrent.IFuture GetWorkInfosByTag(string tag)
        {
            var list = new Android.Runtime.JavaList();
            // Every matching entry is reported as Enqueued, whether or not its due time has
            // passed; AndroidX reports each piece of work's real state.
            lock (Enqueued) foreach (var e in Enqueued) if (e.Request.Tags.Contains(tag)) list.Add(new WorkInfo(e.Request.Id, WorkInfo.State.Enqueued, e.Request.Tags));
            return new Java.Util.Concurrent.CompletedFuture(list);
        }

    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid value;
        UUID(Guid value) { this.value = value; }
        public static UUID RandomUUID() => new UUID(Guid.NewGuid());
        public override string ToString() => value.ToString();
        public override bool Equals(object obj) => obj is UUID u && u.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }
}
