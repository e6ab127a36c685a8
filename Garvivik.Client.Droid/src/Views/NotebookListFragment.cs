/*
 * Shows the user's notebooks, plus an entry for adding a new one, as a vertical RecyclerView list
 * inside a parent DiaryNoteFragment. Each time the view is created, a new Adapter is built and its
 * ItemSelected stream is wired. SetupView then passes a snapshot of the view model's Items to
 * Adapter.Update, which diffs it against the previous array. Picking a notebook pushes a
 * NoteListFragment through the parent's navigation service. Picking the add entry opens
 * NotebookCreationDialog, whose result is handled separately to create the notebook and reload the
 * view model.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using System.Reactive.Subjects;
using System;
using System.Reactive.Disposables;
using Android.Util;
using Garvivik.Client.Logics;
using Newtonsoft.Json;
using Garvivik.Client.Droid.Views.Controls;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Child page of DiaryNoteFragment that supplies its title, search hint, search and create-item
    /// arguments, and a scroll-to-top on tab reselect.
    /// </summary>
    public class NotebookListFragment : ViewModelFragmentBase<NotebookListFragment.Args, NotebookListViewModel>,
        DiaryNoteFragment.IChildFragment
    {
        /// <summary>
        /// Rebuilt each time the view is created and null before that; SetupView dereferences it
        /// with !, so it must run after the view-created callback.
        /// </summary>
        private Adapter? _adapter;
        /// <summary>
        /// Null until the view exists, which is why the resume and reselect handlers use ?. on it.
        /// </summary>
        private AndroidX.RecyclerView.Widget.RecyclerView? _content;

        public class Args : FragmentArgs<NotebookListFragment>
        {
        }

        /// <summary>
        /// The cast throws if the parent is not a DiaryNoteFragment; the result itself may be null,
        /// hence the ?. at the call site.
        /// </summary>
        private FragmentNavigationService? NavigationService => ((DiaryNoteFragment) ParentFragment!).NavigationService;

        protected override int LayoutResource => 2131493030;

        protected override bool RequireApplicationStarted => true;

        private class Adapter : CleanableRecyclerViewAdapter
        {
            /// <summary>
            /// Starts empty so ItemCount is 0 until the first Update.
            /// </summary>
            private NotebookListViewModel.INotebookListItem[] _items =
                System.Array.Empty<NotebookListViewModel.INotebookListItem>();
            /// <summary>
            /// Emits the item under a clicked row; the fragment subscribes to it for navigation.
            /// </summary>
            private readonly Subject<NotebookListViewModel.INotebookListItem> _itemSelected = new();

            private NotebookListViewModel.INotebookListItem this[int position] => _items[position];

            public IObservable<NotebookListViewModel.INotebookListItem> ItemSelected => _itemSelected;

            public void Update(NotebookListViewModel.INotebookListItem[] items)
            {
                // The diff is computed from the old array before _items is replaced, and
                // dispatched only after the swap, so the adapter already reports the new count
                // when the change notifications arrive.
                var diffResult = DiffUtil.CalculateDiff(new DiffCallBack(ref _items, ref items));
                _items = items;
                diffResult.DispatchUpdatesTo(this);
            }

            /// <summary>
            /// Notebooks match by Id, any AddNew matches any other AddNew, and items of different
            /// kinds never match.
            /// </summary>
            private class DiffCallBack : DiffUtil.Callback
            {
                private readonly NotebookListViewModel.INotebookListItem[] _oldItems;
                private readonly NotebookListViewModel.INotebookListItem[] _newItems;

                public DiffCallBack(ref NotebookListViewModel.INotebookListItem[] oldItems,
                    ref NotebookListViewModel.INotebookListItem[] newItems)
                {
                    _oldItems = oldItems;
                    _newItems = newItems;
                }

                public override int NewListSize => _newItems.Length;

                public override int OldListSize => _oldItems.Length;

                public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition) =>
                    _oldItems[oldItemPosition] switch
                    {
                        NotebookListViewModel.Notebook oldItem => _newItems[newItemPosition] switch
                        {
                            NotebookListViewModel.Notebook newItem => oldItem.Id == newItem.Id,
                            _ => false
                        },
                        NotebookListViewModel.AddNew _ => _newItems[newItemPosition] switch
                        {
                            NotebookListViewModel.AddNew _ => true,
                            _ => false
                        },
                        _ => false
                    };

                /// <summary>
                /// Only Name and NoteCount are compared, so a notebook whose other fields changed
                /// but whose name and count did not is not rebound.
                /// </summary>
                public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition) =>
                    _oldItems[oldItemPosition] switch
                    {
                        NotebookListViewModel.Notebook oldItem => _newItems[newItemPosition] switch
                        {
                            NotebookListViewModel.Notebook newItem =>
                                oldItem.Name == newItem.Name &&
                                oldItem.NoteCount == newItem.NoteCount,
                            _ => false
                        },
                        NotebookListViewModel.AddNew _ => _newItems[newItemPosition] switch
                        {
                            NotebookListViewModel.AddNew _ => true,
                            _ => false
                        },
                        _ => false
                    };
            }

            public Adapter(ILifecycleOwner owner) : base(owner)
            {
            }

            public override int ItemCount => _items.Length;

            /// <summary>
            /// The view type is the item's Type as an int, but OnCreateViewHolder builds the same
            /// view kind for every type.
            /// </summary>
            public override int GetItemViewType(int position) => (int) this[position].Type;

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewHolder =
                    RecyclerViewViewHolder.FromView(this, new OneLineWithCountListItem(parent.Context));
                // AdapterPosition is read at click time, not captured at creation, because a
                // recycled holder is rebound to other positions; a click during a pending layout
                // can yield NO_POSITION (-1), so such a click is ignored.
                viewHolder.ItemView.Click += (_, _) =>
                {
                    var position = viewHolder.AdapterPosition;
                    if (position != RecyclerView.NoPosition) _itemSelected.OnNext(this[position]);
                };
                return viewHolder;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var itemView = (OneLineWithCountListItem) holder.ItemView;
                switch (this[position])
                {
                    case NotebookListViewModel.Notebook notebook:
                        itemView.Title = notebook.Name;
                        itemView.CountText = notebook.NoteCount.ToString();
                        itemView.CountTextVisibility = notebook.HasCount.ToViewState();
                        // The icon depends on whether the notebook is the inbox.
                        itemView.SetIconResource(notebook.IsInbox ? 2131231161 : 2131231167);
                        // Activated is set in both branches because one holder can be recycled
                        // between notebook and add rows; otherwise a reused view would keep the
                        // other row's state.
                        itemView.Activated = false;
                        break;
                    case NotebookListViewModel.AddNew _:
                        itemView.Title = itemView.Context.GetString(2131755458);
                        // The add row sets no count text, so it hides the count view instead.
                        itemView.CountTextVisibility = ViewStates.Gone;
                        itemView.SetIconResource(2131231209);
                        itemView.Activated = true;
                        break;
                }
            }
        }

        public static NotebookListFragment CreateInstance()
        {
            return new Args().CreateFragment();
        }

        public int Title => 2131755460;
        public int SearchHint => 2131755459;

        public NotebookListFragment()
        {
            // Runs on every view creation; the inner subscription goes to ViewCleanable so it ends
            // with that view, while this outer one lives as long as the fragment.
            OnViewCreatedAsObservable.SubscribeWeakWithLogging(args =>
            {
                // If the fragment is detached, nothing is rebuilt and _adapter keeps its previous
                // value.
                if (!ViewHelper.IsAttached(this, "Fragment がアタッチされていません")) return;

                _adapter = new Adapter(ViewLifecycleOwner);
                _adapter.ItemSelected.SubscribeAsViewAction(this, async x =>
                {
                    switch (x)
                    {
                        case NotebookListViewModel.Notebook notebook:
                            NavigationService?.PushFragment(NoteListFragment.CreateInstance(notebook.Id), true);
                            break;
                        case NotebookListViewModel.AddNew _:
                            // Awaiting only covers showing the dialog; the entered name arrives
                            // through the RegisterOnViewResult handler below.
                            await NotebookCreationDialog.Create().ShowAsync(this);
                            break;
                    }
                }).AddTo(ViewCleanable);
                _content = args.View.FindById<AndroidX.RecyclerView.Widget.RecyclerView>(2131296922);
                var layoutManager =
                    new AndroidX.RecyclerView.Widget.LinearLayoutManager(RequireContext(),
                        AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false);
                _content.SetLayoutManager(layoutManager);
                _content.SetAdapter(_adapter);
            }).AddTo(LifetimeCleanable);

            OnResumeAsObservable.SubscribeWeakWithLogging(_ =>
            {
                // A null Activity casts to null and gives a margin of 0; a non-null activity that
                // is not an IMainTabActivity makes the cast throw.
                var activity = (IMainTabActivity) Activity;
                var marginTop = activity?.GetTabTopMargin() ?? 0;
                // The margin is applied as bottom padding, which is the fourth argument.
                _content?.SetPadding(0, 0, 0, marginTop);
            }).AddTo(LifetimeCleanable);

            this.RegisterOnViewResult<NotebookCreationDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;

                // A null input is passed as an empty string, so checking the name falls to
                // CreateNotebook and its result message.
                var createResult = await ViewModel.CreateNotebook(x.Input ?? "");
                // Returns to the main thread before the result touches the UI, since the await may
                // resume on another thread.
                await UIDispatcher.OnMainThread();
                createResult.DisplayMessageIfNeeded(this);
                
                if (createResult.IsSucceeded)
                {
                    // The view model is reloaded only after a successful create.
                    await ViewModel.ReloadAsync();
                }
            });
        }

        public ActivityArgs GetSearchArgs() => new NoteSearchActivity.Args();

        public ActivityArgs GetCreateItemArgs() => NoteEditActivity.Args.CreateNewNote(null);

        public void OnMainTabReselected()
        {
            // Does nothing before the view exists, because _content is still null.
            _content?.SmoothScrollToPosition(0);
        }
        
        protected override NotebookListViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
            new NotebookListViewModel(this);

        /// <summary>
        /// Initialization is started but not awaited, so the fragment continues while it runs.
        /// </summary>
        protected override void InitializeViewModel(NotebookListViewModel viewModel, Args args) =>
            viewModel.InitializeAsync().Forget();

        /// <summary>
        /// ToArray takes a snapshot, so later changes to Items do not reach the adapter's array
        /// until Update is called again.
        /// </summary>
        protected override void SetupView(NotebookListViewModel viewModel, View view) =>
            _adapter!.Update(viewModel.Items.ToArray());
    }
}
