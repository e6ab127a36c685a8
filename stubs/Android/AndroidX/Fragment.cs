// Stands in for AndroidX Fragment (AndroidX.Fragment.App). The fragment manager runs transactions
// (on the main looper, or at once with CommitNow/ExecutePendingTransactions) and moves each
// fragment's lifecycle up to its host's state; views go into the container the transaction names.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Lifecycle;

namespace AndroidX.Fragment.App
{
    public enum FragmentState { None = 0, Attached = 1, Created = 2, ViewCreated = 3, Started = 4, Resumed = 5 }

    [Register("androidx/fragment/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : Java.Lang.Object, ILifecycleOwner, IViewModelStoreOwner
    {
        readonly LifecycleRegistry lifecycle;
        FragmentManager childManager;

        public Fragment() { lifecycle = new LifecycleRegistry(this); }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { lifecycle = new LifecycleRegistry(this); }

        public AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle;
        /// <summary>
        /// This store is never cleared in this stub, unlike AndroidX, which clears a fragment's
        /// ViewModelStore when the fragment is finally destroyed.
        /// </summary>
        public ViewModelStore ViewModelStore { get; } = new ViewModelStore();
        /// <summary>
        /// The fragment itself is returned in this stub, so view observers live until the fragment
        /// is destroyed. AndroidX instead gives a separate owner whose lifecycle ends at
        /// OnDestroyView and starts again with each new view.
        /// </summary>
        public ILifecycleOwner ViewLifecycleOwner => this;
        public Bundle Arguments { get; set; }
        public FragmentActivity Activity => Host?.HostActivity;
        public Context Context => Host?.HostContext;
        public Android.Content.Res.Resources Resources => RequireContext().Resources;
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public FragmentManager ParentFragmentManager { get; internal set; }
        public FragmentManager FragmentManager => ParentFragmentManager;
        public Fragment ParentFragment { get; internal set; }
        public FragmentManager ChildFragmentManager => childManager ??= new FragmentManager(new FragmentManager.FragmentHost(this));
        internal FragmentManager.FragmentHost Host => ParentFragmentManager?.Hosting;
        internal FragmentState State { get; set; }
        /// <summary>The instance's unique key (Android's mWho), by which PutFragment/GetFragment name it.</summary>
        internal string Who { get; } = Guid.NewGuid().ToString();
        /// <summary>The view hierarchy's state, saved when the view goes and handed to the next view made.</summary>
        internal Android.Util.SparseArray SavedViewState { get; set; }
        public bool IsAdded => State >= FragmentState.Attached && !IsRemoving;
        public bool IsDetached { get; internal set; }
        public bool IsRemoving { get; internal set; }
        public bool IsHidden { get; internal set; }
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible;
        /// <summary>
        /// Always false in this stub, unlike AndroidX, where it becomes true once the fragment
        /// manager has saved its state.
        /// </summary>
        public bool IsStateSaved => false;
        /// <summary>
        /// Only stored in this stub: nothing here calls OnCreateOptionsMenu, OnPrepareOptionsMenu
        /// or OnOptionsItemSelected. AndroidX calls them on fragments that set this flag.
        /// </summary>
        public bool HasOptionsMenu { get; set; }
        public bool MenuVisibility { get; private set; } = true;
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }
        public Java.Lang.Object EnterTransition { get; set; }
        public SavedState InitialSavedState { get; private set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(RequireContext());

        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to a context.");
        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to an activity.");
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public virtual void SetMenuVisibility(bool menuVisible) => MenuVisibility = menuVisible;
        public void SetTargetFragment(Fragment fragment, int requestCode) { TargetFragment = fragment; TargetRequestCode = requestCode; }
        public void SetInitialSavedState(SavedState state) => InitialSavedState = state;
        public void StartActivity(Intent intent) => RequireContext().StartActivity(intent);
        /// <summary>
        /// The options bundle is ignored in this stub, while AndroidX passes it on to the host's
        /// StartActivity.
        /// </summary>
        public void StartActivity(Intent intent, Bundle options) => RequireContext().StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityFromFragment(this, intent, requestCode);
        /// <summary>
        /// The request goes straight to the activity in this stub, so the result reaches the
        /// activity's callback and not this fragment's OnRequestPermissionsResult, where AndroidX
        /// delivers it.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => RequireActivity().RequestPermissions(permissions, requestCode);
        /// <summary>
        /// Both postpone calls do nothing in this stub. In AndroidX, PostponeEnterTransition holds
        /// back the enter transition until StartPostponedEnterTransition is called.
        /// </summary>
        public void PostponeEnterTransition() { }
        public void StartPostponedEnterTransition() { }

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnLowMemory() { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual Android.Views.Animations.Animation OnCreateAnimation(int transit, bool enter, int nextAnim) => null;
        public virtual LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState) => LayoutInflater.From(RequireContext());
        public virtual void OnAttachFragment(Fragment childFragment) { }

        internal void Dispatch(AndroidX.Lifecycle.Lifecycle.Event e) => lifecycle.HandleLifecycleEvent(e);
        public override string ToString() => GetType().Name + "{" + (Tag ?? "") + "}";

        public sealed class SavedState : Java.Lang.Object, IParcelable
        {
            internal SavedState(Bundle state) { State = state; }
            internal Bundle State { get; }
        }
    }

    public interface IFragmentOnAttachListener : IJavaObject { void OnAttachFragment(FragmentManager fragmentManager, Fragment fragment); }

    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> added = new();
        readonly List<FragmentTransaction> pending = new();
        readonly List<IFragmentOnAttachListener> attachListeners = new();
        readonly List<(FragmentTransaction Tx, List<Fragment> Removed)> backStack = new();
        internal FragmentHost Hosting { get; }
        internal FragmentState HostState { get; private set; }

        internal FragmentManager(FragmentHost host) { Hosting = host; }

        public IList<Fragment> Fragments => added.ToArray();
        public Fragment PrimaryNavigationFragment { get; internal set; }
        public bool IsDestroyed { get; private set; }
        /// <summary>
        /// Never set in this stub, so it stays false. AndroidX sets it when the host saves its
        /// state, and a plain Commit then throws.
        /// </summary>
        public bool IsStateSaved { get; private set; }
        public int BackStackEntryCount => backStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        /// <summary>
        /// Only added fragments are searched by both lookups in this stub. AndroidX, finding no
        /// match among them, also searches the fragments held on the back stack.
        /// </summary>
        public Fragment FindFragmentByTag(string tag) => added.FindLast(f => f.Tag == tag && tag != null);
        public Fragment FindFragmentById(int id) => added.FindLast(f => f.Id == id);
        public void AddFragmentOnAttachListener(IFragmentOnAttachListener listener) => attachListeners.Add(listener);
        /// <summary>
        /// Only the OnSaveInstanceState bundle is kept in this stub, with no check that the
        /// fragment belongs to this manager. AndroidX also saves the view hierarchy and child
        /// fragments, and throws for a fragment this manager does not hold.
        /// </summary>
        public Fragment.SavedState SaveFragmentInstanceState(Fragment f) { var b = new Bundle(); f.OnSaveInstanceState(b); return new Fragment.SavedState(b); }
        public void PutFragment(Bundle bundle, string key, Fragment fragment) => bundle.PutString(key, fragment.Who);

        public Fragment GetFragment(Bundle bundle, string key)
        {
            var who = bundle.GetString(key);
            if (who == null) return null;
            var f = added.Find(x => x.Who == who) ?? backStack.SelectMany(e => e.Removed).FirstOrDefault(x => x.Who == who);
            return f ?? throw new Java.Lang.IllegalStateException("Fragment no longer exists for key " + key + ": unique id " + who);
        }

        internal void Enqueue(FragmentTransaction tx)
        {
            if (IsDestroyed) throw new Java.Lang.IllegalStateException("FragmentManager has been destroyed");
            pending.Add(tx);
            new Handler(Looper.MainLooper).Post(() => ExecutePendingTransactions());
        }

        public bool ExecutePendingTransactions()
        {
            bool any = pending.Count > 0;
            while (pending.Count > 0) { var tx = pending[0]; pending.RemoveAt(0); Run(tx); }
            return any;
        }

        internal void RunNow(FragmentTransaction tx) { ExecutePendingTransactions(); Run(tx); }

        void Run(FragmentTransaction tx)
        {
            var removed = new List<Fragment>();
            // As on Android, a fragment a back-stack transaction takes away keeps its instance (its view goes), to come back on pop.
            bool keep = tx.BackStackName != null || tx.AddedToBackStack;
            foreach (var op in tx.Ops) if (op.Kind == OpKind.SetPrimaryNav) PrimaryNavigationFragment = op.Fragment;
            foreach (var op in tx.Ops)
            {
                var f = op.Fragment;
                switch (op.Kind)
                {
                    case OpKind.Add: Add(f, op.ContainerId, op.Tag); break;
                    case OpKind.Replace:
                        foreach (var old in added.ToArray()) if (old.Id == op.ContainerId && op.ContainerId != 0) { Remove(old, keep); removed.Add(old); }
                        Add(f, op.ContainerId, op.Tag);
                        break;
                    case OpKind.Remove: Remove(f, keep); removed.Add(f); break;
                    case OpKind.Detach: f.IsDetached = true; MoveTo(f, FragmentState.Created); break;
                    case OpKind.Attach: f.IsDetached = false; MoveTo(f, Target(f)); break;
                    case OpKind.Show: if (f.IsHidden) { f.IsHidden = false; if (f.View != null) f.View.Visibility = ViewStates.Visible; f.OnHiddenChanged(false); } break;
                    case OpKind.Hide: if (!f.IsHidden) { f.IsHidden = true; if (f.View != null) f.View.Visibility = ViewStates.Gone; f.OnHiddenChanged(true); } break;
                    case OpKind.SetPrimaryNav: PrimaryNavigationFragment = f; break;
                }
            }
            if (tx.BackStackName != null || tx.AddedToBackStack) backStack.Add((tx, removed));
            foreach (var a in tx.OnCommit) a();
        }

        void Add(Fragment f, int containerId, string tag)
        {
            if (added.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
            f.Id = containerId; f.Tag = tag ?? f.Tag; f.IsRemoving = false; f.IsDetached = false;
            f.ParentFragmentManager = this;
            f.ParentFragment = Hosting.ParentFragment;
            added.Add(f);
            MoveTo(f, Target(f));
        }

        void Remove(Fragment f, bool keep = false)
        {
            if (!added.Remove(f)) return;
            f.IsRemoving = true;
            MoveTo(f, keep ? FragmentState.Created : FragmentState.None);
            if (PrimaryNavigationFragment == f) PrimaryNavigationFragment = null;
        }

        FragmentState Target(Fragment f) => f.IsDetached ? FragmentState.Created : HostState;

        /// <summary>Called by the host as its own lifecycle moves.</summary>
        internal void DispatchState(FragmentState state)
        {
            HostState = state;
            if (state >= FragmentState.Created) ExecutePendingTransactions();
            foreach (var f in added.ToArray()) MoveTo(f, Target(f));
            if (state == FragmentState.None) foreach (var entry in backStack) foreach (var f in entry.Item2) MoveTo(f, FragmentState.None);
            if (state == FragmentState.None) IsDestroyed = true;
        }

        /// <summary>Moves a fragment one lifecycle step at a time to the target state.</summary>
        internal void MoveTo(Fragment f, FragmentState target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case FragmentState.None:
                        f.State = FragmentState.Attached;
                        f.OnAttach(Hosting.HostContext);
                        foreach (var l in attachListeners.ToArray()) l.OnAttachFragment(this, f);
                        Hosting.ParentFragment?.OnAttachFragment(f);
                        break;
                    case FragmentState.Attached:
                        f.State = FragmentState.Created;
                        f.OnCreate(f.InitialSavedState?.State);
                        f.Dispatch(AndroidX.Lifecycle.Lifecycle.Event.OnCreate);
                        break;
                    case FragmentState.Created:
                        f.State = FragmentState.ViewCreated;
                        var container = f.Id != 0 ? Hosting.FindContainer(f.Id) : null;
                        var view = f.OnCreateView(f.OnGetLayoutInflater(null), container, null);
                        f.View = view;
                        if (view != null)
                        {
                            if (container != null && view.Parent == null) container.AddView(view);
                            f.OnViewCreated(view, null);
                            if (f.IsHidden) view.Visibility = ViewStates.Gone;
                        }
                        f.OnActivityCreated(null);
                        if (view != null && f.SavedViewState != null) view.RestoreHierarchyState(f.SavedViewState);
                        f.SavedViewState = null;
                        f.OnViewStateRestored(null);
                        f.ChildFragmentManager.DispatchState(FragmentState.ViewCreated);
                        break;
                    case FragmentState.ViewCreated:
                        f.State = FragmentState.Started;
                        f.OnStart();
                        f.Dispatch(AndroidX.Lifecycle.Lifecycle.Event.OnStart);
                        f.ChildFragmentManager.DispatchState(FragmentState.Started);
                        break;
                    case FragmentState.Started:
                        f.State = FragmentState.Resumed;
                        f.OnResume();
                        f.Dispatch(AndroidX.Lifecycle.Lifecycle.Event.OnResume);
                        f.ChildFragmentManager.DispatchState(FragmentState.Resumed);
                        break;
                }
            }
            while (f.State > target)
            {
                switch (f.State)
                {
                    case FragmentState.Resumed:
                        f.ChildFragmentManager.DispatchState(FragmentState.Started);
                        f.Dispatch(AndroidX.Lifecycle.Lifecycle.Event.OnPause);
                        f.OnPause();
                        f.State = FragmentState.Started;
                        break;
                    case FragmentState.Started:
                        f.ChildFragmentManager.DispatchState(FragmentState.ViewCreated);
                        f.Dispatch(AndroidX.Lifecycle.Lifecycle.Event.OnStop);
                        f.OnStop();
                        f.State = FragmentState.ViewCreated;
                        break;
                    case FragmentState.ViewCreated:
                        f.ChildFragmentManager.DispatchState(FragmentState.Created);
                        if (f.View != null) { f.SavedViewState = new Android.Util.SparseArray(); f.View.SaveHierarchyState(f.SavedViewState); }
                        f.OnDestroyView();
                        if (f.View?.Parent is ViewGroup p) p.RemoveView(f.View);
                        f.View = null;
                        f.State = FragmentState.Created;
                        break;
                    case FragmentState.Created:
                        f.ChildFragmentManager.DispatchState(FragmentState.None);
                        f.Dispatch(AndroidX.Lifecycle.Lifecycle.Event.OnDestroy);
                        f.OnDestroy();
                        f.State = FragmentState.Attached;
                        break;
                    case FragmentState.Attached:
                        f.OnDetach();
                        f.State = FragmentState.None;
                        break;
                }
            }
        }

        public void PopBackStack() => new Handler(Looper.MainLooper).Post(() => PopBackStackImmediate());

        internal bool CanPopForBack => backStack.Count > 0 || (PrimaryNavigationFragment?.ChildFragmentManager.CanPopForBack ?? false);

        /// <summary>Back: the primary navigation fragment's children pop first, then this manager's own back stack.</summary>
        internal bool PopForBack() => (PrimaryNavigationFragment?.ChildFragmentManager.PopForBack() ?? false) || PopBackStackImmediate();

        /// <summary>Undoes the last back-stack transaction: its added fragments go, its removed ones return.</summary>
        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (backStack.Count == 0) return false;
            var (tx, removed) = backStack[^1];
            backStack.RemoveAt(backStack.Count - 1);
            foreach (var op in tx.Ops) if (op.Kind == OpKind.Add || op.Kind == OpKind.Replace) Remove(op.Fragment);
            foreach (var f in removed) Add(f, f.Id, f.Tag);
            return true;
        }

        internal enum OpKind { Add, Replace, Remove, Attach, Detach, Show, Hide, SetPrimaryNav }

        /// <summary>Where fragments live: an activity, or a parent fragment.</summary>
        internal sealed class FragmentHost
        {
            readonly FragmentActivity activityField;
            public FragmentHost(FragmentActivity activity) { activityField = activity; }
            public FragmentHost(Fragment parent) { ParentFragment = parent; }
            public Fragment ParentFragment { get; }
            public FragmentActivity HostActivity => ParentFragment?.Activity ?? activityField;
            public Context HostContext => ParentFragment?.Context ?? activityField;
            public ViewGroup FindContainer(int id) => ParentFragment != null ? ParentFragment.View?.FindViewById(id) as ViewGroup : activityField?.FindViewById(id) as ViewGroup;
        }

    }

    public class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitNone = 0, TransitFragmentOpen = 4097, TransitFragmentClose = 8194, TransitFragmentFade = 4099;
        readonly FragmentManager manager;
        internal readonly List<(FragmentManager.OpKind Kind, Fragment Fragment, int ContainerId, string Tag)> Ops = new();
        internal readonly List<Action> OnCommit = new();
        internal bool AddedToBackStack;
        internal string BackStackName;
        bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        FragmentTransaction Op(FragmentManager.OpKind kind, Fragment f, int id = 0, string tag = null) { Ops.Add((kind, f, id, tag)); return this; }
        public FragmentTransaction Add(Fragment fragment, string tag) => Op(FragmentManager.OpKind.Add, fragment, 0, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(FragmentManager.OpKind.Add, fragment, containerViewId);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(FragmentManager.OpKind.Add, fragment, containerViewId, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(FragmentManager.OpKind.Replace, fragment, containerViewId);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op(FragmentManager.OpKind.Replace, fragment, containerViewId, tag);
        public FragmentTransaction Remove(Fragment fragment) => Op(FragmentManager.OpKind.Remove, fragment);
        public FragmentTransaction Attach(Fragment fragment) => Op(FragmentManager.OpKind.Attach, fragment);
        public FragmentTransaction Detach(Fragment fragment) => Op(FragmentManager.OpKind.Detach, fragment);
        public FragmentTransaction Show(Fragment fragment) => Op(FragmentManager.OpKind.Show, fragment);
        public FragmentTransaction Hide(Fragment fragment) => Op(FragmentManager.OpKind.Hide, fragment);
        public FragmentTransaction SetPrimaryNavigationFragment(Fragment fragment) => Op(FragmentManager.OpKind.SetPrimaryNav, fragment);
        public FragmentTransaction AddToBackStack(string name) { AddedToBackStack = true; BackStackName = name; return this; }
        /// <summary>
        /// Animations are ignored in this stub, unlike AndroidX, which keeps them for the
        /// transaction's enter, exit and pop transitions.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction RunOnCommit(Action runnable) { OnCommit.Add(runnable); return this; }
        public FragmentTransaction RunOnCommit(Java.Lang.IRunnable runnable) { OnCommit.Add(runnable.Run); return this; }
        public bool IsEmpty => Ops.Count == 0;

        void Once() { if (committed) throw new Java.Lang.IllegalStateException("commit already called"); committed = true; }
        /// <summary>
        /// Always 0 in this stub. AndroidX returns the back-stack entry's id when AddToBackStack
        /// was called, and a negative number otherwise.
        /// </summary>
        public int Commit() { Once(); manager.Enqueue(this); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() { Once(); manager.RunNow(this); }
        public void CommitNowAllowingStateLoss() => CommitNow();
    }

    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager fragments;
        readonly List<(int Code, Fragment Fragment)> fragmentRequests = new();

        public FragmentActivity() { OnBackPressedDispatcher.AddCallback(new BackStackCallback(this)); }
        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { OnBackPressedDispatcher.AddCallback(new BackStackCallback(this)); }

        /// <summary>As on Android, the fragment manager takes back (before the activity, after callbacks added later) while it or its primary navigation fragment's children have a back stack.</summary>
        sealed class BackStackCallback : AndroidX.Activity.OnBackPressedCallback
        {
            readonly FragmentActivity activity;
            public BackStackCallback(FragmentActivity activity) : base(true) { this.activity = activity; }
            public override bool Enabled { get => base.Enabled && activity.SupportFragmentManager.CanPopForBack; set => base.Enabled = value; }
            public override void HandleOnBackPressed() => activity.SupportFragmentManager.PopForBack();
        }

        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(new FragmentManager.FragmentHost(this));

        /// <summary>Kept for the host runner; there are no window transitions on the host.</summary>
        public AndroidX.Core.App.SharedElementCallback EnterSharedElementCallback { get; private set; }
        public void SetEnterSharedElementCallback(AndroidX.Core.App.SharedElementCallback callback) => EnterSharedElementCallback = callback;

        protected override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); SupportFragmentManager.DispatchState(FragmentState.ViewCreated); }
        protected override void OnStart() { base.OnStart(); SupportFragmentManager.DispatchState(FragmentState.Started); }
        protected override void OnResume() { base.OnResume(); }
        protected override void OnPostResume() { base.OnPostResume(); SupportFragmentManager.DispatchState(FragmentState.Resumed); }
        protected override void OnPause() { SupportFragmentManager.DispatchState(FragmentState.Started); base.OnPause(); }
        protected override void OnStop() { SupportFragmentManager.DispatchState(FragmentState.ViewCreated); base.OnStop(); }
        protected override void OnDestroy() { SupportFragmentManager.DispatchState(FragmentState.None); base.OnDestroy(); }

        public void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            fragmentRequests.Add((requestCode, fragment));
            StartActivityForResult(intent, requestCode);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            var i = fragmentRequests.FindIndex(x => x.Code == requestCode);
            if (i >= 0) { var f = fragmentRequests[i].Fragment; fragmentRequests.RemoveAt(i); f.OnActivityResult(requestCode, (int)resultCode, data); return; }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public virtual void OnAttachFragment(Fragment fragment) { }
        public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public const int StyleNormal = 0, StyleNoTitle = 1, StyleNoFrame = 2, StyleNoInput = 3;
        public const int STYLE_NORMAL = StyleNormal;

        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Android.App.Dialog Dialog { get; private set; }
        public bool ShowsDialog { get; set; } = true;
        public bool Cancelable { get; set; } = true;
        public int Style { get; private set; }
        int theme;
        public virtual int Theme => theme;
        /// <summary>
        /// The style is stored but never applied to the dialog in this stub. AndroidX removes the
        /// title for NoTitle and NoFrame, and for NoInput also makes the window neither focusable
        /// nor touchable.
        /// </summary>
        public void SetStyle(int style, int theme) { Style = style; this.theme = theme; }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(RequireContext(), Theme);
        public virtual void OnCancel(IDialogInterface dialog) { }
        public virtual void OnDismiss(IDialogInterface dialog) { if (IsAdded && !IsRemoving) DismissInternal(false); }

        public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
        public virtual int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();
        public virtual void ShowNow(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).CommitNow();
        public virtual void Dismiss() => DismissInternal(false);

        void DismissInternal(bool allowStateLoss)
        {
            var d = Dialog;
            if (d != null && d.IsShowing) d.Dismiss();
            if (IsAdded && !IsRemoving) ParentFragmentManager.BeginTransaction().Remove(this).Commit();
        }

        public override LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            if (ShowsDialog && Dialog == null)
            {
                Dialog = OnCreateDialog(savedInstanceState);
                Dialog.SetCancelable(Cancelable);
                Dialog.SetOnCancelListener(this);
                Dialog.SetOnDismissListener(this);
            }
            return base.OnGetLayoutInflater(savedInstanceState);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState) { base.OnViewCreated(view, savedInstanceState); }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (ShowsDialog && Dialog != null && View != null && View.Parent == null) Dialog.SetContentView(View);
        }

        public override void OnStart() { base.OnStart(); Dialog?.Show(); }
        public override void OnStop() { base.OnStop(); Dialog?.Hide(); }
        public override void OnDestroyView() { base.OnDestroyView(); if (Dialog != null) { var d = Dialog; Dialog = null; d.SetOnDismissListener(null); d.Dismiss(); } }
    }

}
