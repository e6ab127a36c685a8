/*
 * A PagerAdapter that, like RecyclerView.Adapter, builds pages from ViewHolders and reuses them
 * through a pool for each view type. InstantiateItem takes the holder already visible at that
 * position, or pops a pooled one, or creates a new one; it then binds it, restores any saved view
 * state and attaches its view. DestroyItem detaches and unbinds the holder and returns it to its
 * pool. NotifyDataSetChanged remaps the visible holders through GetItemPosition. SaveState and
 * RestoreState carry each visible page's view hierarchy state, keyed by position. Adapter and
 * holders register with their ILifecycleOwner and dispose everything registered with them in
 * Cleanup.
 */
using AndroidX.ViewPager.Widget;
using Android.OS;
using Android.Views;
using Android.Util;
using AndroidX.Annotations;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Collections.Generic;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views.Components
{
    /// <summary>
    /// <see cref="RecyclerView.Adapter"/>と同様にViewHolderを使用して実装するPagerAdapterです。
    /// </summary>
    public abstract class RecyclerPagerAdapter : PagerAdapterBase, ILifecycleOwner, ICleanable
    {
        /// <summary>
        /// Owns one page view and the cleanables registered with it; the adapter sets its view type
        /// and position.
        /// </summary>
        public abstract class ViewHolder : Java.Lang.Object, ILifecycleOwner, ICleanable
        {
            public View ItemView { get; }
            protected CompositeCleanable LifetimeCleanable { get; } = new CompositeCleanable();

            /// <summary>
            /// Both stay -1 until InstantiateItem assigns them.
            /// </summary>
            public int ItemViewType { get; set; } = -1;
            public int AdapterPosition { get; set; } = -1;

            protected ViewHolder([NotNull] ILifecycleOwner owner, View itemView)
            {
                // Registering with the owner makes the owner's cleanup reach this holder.
                owner.Register(this);

                ItemView = itemView;

                // A cleanable item view is disposed together with the holder.
                if (ItemView is ICleanable cleanable)
                {
                    LifetimeCleanable.Add(cleanable);
                }
            }

            protected ViewHolder([NotNull] ILifecycleOwner owner, ViewGroup parent, [LayoutRes] int layoutRes)
                : this(owner, LayoutInflater.From(parent.Context).Inflate(layoutRes, parent, false))
            {
            }

            public virtual void Cleanup()
            {
                LifetimeCleanable.Dispose();
            }

            T ILifecycleOwner.Register<T>(T cleanable)
            {
                LifetimeCleanable.Add(cleanable);
                return cleanable;
            }
        }

        /// <summary>
        /// View hierarchy states from RestoreState, waiting for InstantiateItem at the same
        /// position.
        /// </summary>
        private readonly Dictionary<int, SparseArray> _savedStates = new Dictionary<int, SparseArray>();

        /// <summary>
        /// Holders currently instantiated, keyed by adapter position.
        /// </summary>
        private readonly Dictionary<int, ViewHolder> _visibleHolders = new Dictionary<int, ViewHolder>();
        /// <summary>
        /// Idle holders for each view type, reused last in, first out.
        /// </summary>
        private readonly Dictionary<int, Stack<ViewHolder>> _pooledHoldersByViewType = new Dictionary<int, Stack<ViewHolder>>();

        protected CompositeCleanable LifetimeCleanable { get; } = new CompositeCleanable();

        protected RecyclerPagerAdapter([NotNull] ILifecycleOwner owner)
        {
            owner.Register(this);
        }

        public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
        public abstract void OnBindViewHolder(ViewHolder holder, int position);

        public virtual void OnUnbindViewHolder(ViewHolder holder)
        {
        }

        public virtual int GetItemViewType(int position) => 0;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // The pager's page object is the holder itself, so a page matches its holder's
            // ItemView.
            return view == ((ViewHolder)@object).ItemView;
        }

        public virtual void Cleanup()
        {
            LifetimeCleanable.Dispose();
        }

        public override void NotifyDataSetChanged()
        {
            /*
            再度OnInstantiatedItem()が呼ばれるか、
            ItemPositionUnchangedがなるべく返されるようにする

            この呼び出しを"抑止"するとDataSetChanged時にすべてのホルダーを破棄していまうので、
            このような実装をしている。
            """
             * The adapter invalidates all pages and will request the pager to re-layout once
             * notifyDataSetChanged returns.
            """
            従って、miss()以外の原因で起きるNotifyDataSetChanged時は再び生成されるようにし、xamarinのミス対策として
            一度PositionNoneを返却した場合が、不整合が起きるのでリストから除外する。

            * また、GetItemPositionの返却を利用することでホルダーの(再)利用時にOnInstantiateItemを使用することもできるが、
               非常に応用が利きにくく（・・・今回は特に）、使用方法に制限をかけられガチなので独自実装としている。
            * また、Miss()が起きたとしても、GetItemPosition()が抑止されている為に常にCacheは残されているが、
              MissでPositionNoneが返却されるときは再生成を望んでいるので拡張を抑止し自分で制限をしている。
              他の方法を思いつけめば本実装は不要な可能性があるのだが、とりあえず経験測としてpool機構は持っておく。
             */
            var exceptNone = _visibleHolders
                .Select(x => (x.Key, GetItemPosition(x.Value), x.Value))
                .ToArray();

            // The map was copied above, so clearing it here is safe. A holder reporting
            // PositionUnchanged stays at its key, one reporting 4 moves to key 4, and one
            // reporting PositionNone is dropped from the map.
            _visibleHolders.Clear();
            foreach (var (oldPosition, newPosition, holder) in exceptNone)
            {
                if (newPosition == PositionNone) continue;

                var index = newPosition == PositionUnchanged ? oldPosition : newPosition;
                _visibleHolders[index] = holder;
            }

            // Saved states are keyed by old positions, so they are discarded after a data change.
            _savedStates.Clear();

            base.NotifyDataSetChanged();
        }

        public sealed override int GetItemPosition(Java.Lang.Object @object)
        {
            return GetItemPosition((ViewHolder)@object);
        }

        /// <summary>
        /// 生成されたホルダーのアダプター上の位置を確認します。
        /// 本メソッドがPagerAdapter.POSITION_NONEを返却した場合には、DataSetChangedを通知した際に同一のホルダーが利用されず、再生成されます。
        /// </summary>
        protected virtual int GetItemPosition(ViewHolder holder) => PositionNone;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var viewType = GetItemViewType(position);
            // A holder kept by NotifyDataSetChanged at this position is reused directly; otherwise
            // one of this view type is rented.
            var holder = _visibleHolders.GetOrAdd(position, _ => RentViewHolder(viewType, () => OnCreateViewHolder(container, viewType)));
            holder.ItemViewType = viewType;
            // Binding runs on every instantiation, including reuse of an already visible holder.
            OnBindViewHolder(holder, holder.AdapterPosition = position);

            // Removing the entry means a saved state is applied only once.
            if (_savedStates.Remove(position, out var savedState))
            {
                holder.ItemView.RestoreHierarchyState(savedState!);
            }

            // A pooled or reused view can still be attached to another parent, and adding it again
            // would throw.
            if (holder.ItemView.Parent != container)
            {
                if (holder.ItemView.Parent is ViewGroup parent)
                {
                    // viewPagerで生成した一からremoveすることで"already has a child"という"逆"例外が生じない
                    parent.RemoveView(holder.ItemView);
                }

                container.AddView(holder.ItemView);
            }

            return holder;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var holder = (ViewHolder)@object;
            container.RemoveView(holder.ItemView);
            OnUnbindViewHolder(holder);

            // The entry is removed only if it still maps to this holder, because a data change may
            // have moved another holder to this position.
            if (_visibleHolders.TryGetValue(position, out var current) && current == holder)
            {
                _visibleHolders.Remove(position);
            }
            // The holder is pooled under the view type it was last bound with.
            ReturnViewHolder(holder);
        }

        public override IParcelable SaveState()
        {
            // 状態が変化していなければ（再度生成がされなければ）、保存できないが、基本変化する前提なので実装をあまりしないでおく。
            // GetItemPositionを返却していれば、DataSetChangedで強制的に状態を変化させられ可能性がある。

            var parent = new global::Android.OS.Bundle();
            var states = new SparseArray();
            // Only visible holders are saved, keyed by their position.
            foreach (var (key, value) in _visibleHolders)
            {
                var hierarchyState = new SparseArray();
                value.ItemView.SaveHierarchyState(hierarchyState);

                var state = new global::Android.OS.Bundle();
                state.PutSparseParcelableArray("hierarchyState", hierarchyState);

                states.Put(key, state);
            }

            parent.PutSparseParcelableArray("state", states);
            return parent;
        }

        public override void RestoreState(IParcelable state, Java.Lang.ClassLoader loader)
        {
            _savedStates.Clear();

            // Saved states are cleared first, so a null state leaves none.
            if (state == null) return;

            var bundle = (global::Android.OS.Bundle)state;
            // The loader is needed to unparcel the nested view states.
            bundle.SetClassLoader(loader);

            var savedState = bundle.GetSparseParcelableArray("state");

            if (savedState != null)
            {
                for (var i = 0; i < savedState.Size(); i++)
                {
                    var position = savedState.KeyAt(i);
                    // Entries that are not bundles, or that lack hierarchyState, are skipped.
                    var item = savedState.Get(position) as global::Android.OS.Bundle;
                    var hierarchyState = item?.GetSparseParcelableArray("hierarchyState");
                    if (hierarchyState != null)
                    {
                        _savedStates[position] = hierarchyState;
                    }
                }
            }
        }

        public ViewHolder? GetViewHolderOrNull(int position) => _visibleHolders.GetValueOrDefault(position);

        private Stack<ViewHolder> GetPoolOfViewType(int viewType)
            => _pooledHoldersByViewType.GetOrAdd(viewType, _ => new Stack<ViewHolder>());

        private ViewHolder RentViewHolder(int viewType, System.Func<ViewHolder> createIfEmpty)
        {
            var pool = GetPoolOfViewType(viewType);

            // The most recently returned holder of this view type is reused; the factory runs only
            // when the pool is empty.
            return pool.TryPop(out var holder) ? holder : createIfEmpty();
        }

        private void ReturnViewHolder(ViewHolder holder)
        {
            var pool = GetPoolOfViewType(holder.ItemViewType);

            pool.Push(holder);
        }

        T ILifecycleOwner.Register<T>(T cleanable)
        {
            LifetimeCleanable.Add(cleanable);
            return cleanable;
        }
    }
}
