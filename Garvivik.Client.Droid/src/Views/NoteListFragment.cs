/*
 * Shows the notes of one notebook in a list and routes the user's actions on it to the view model.
 * All wiring is set up in the constructor through lifecycle observables. On view creation an
 * adapter is bound to the view model's Notes, with handlers that open note or image detail
 * screens. On resume the list is padded, and on view destruction pending deletions are committed
 * and a visible notebook list is reloaded. Menu items open rename, delete and sort dialogs, whose
 * results, like the image viewer's, return through RegisterOnViewResult and call into the view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Snackbar;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.ViewModels;
using static Garvivik.Client.Logics.Procedures.Note.NotebookEdit;
using Garvivik.Client.Notifications;
using Garvivik.Shared;
using MessagePack;
using static Garvivik.Client.Droid.Reactive.ObservableExtensions;

namespace Garvivik.Client.Droid.Views
{
    public partial class NoteListFragment : MainTabContentFragment<NoteListFragment.Args, NoteListViewModel>
    {
        /// <summary>
        /// A new adapter replaces this one each time the view is created, so it always belongs to
        /// the current view.
        /// </summary>
        [UsedImplicitly]
        private NoteListAdapter<NoteListViewModel>? _adapter;

        protected override int LayoutResource => Resource.Layout.RecyclerView;

        protected override bool RequireApplicationStarted => true;

        /// <summary>
        /// Falls back to an empty title until the view model has loaded a notebook.
        /// </summary>
        public override string? Title => ViewModel.Notebook?.Name ?? "";

        public override bool DisplayHomeAsUp => true;

        /// <summary>
        /// The notebook id is kept in Args, which InitializeViewModel later reads to load the
        /// notebook.
        /// </summary>
        public static NoteListFragment CreateInstance(ClientNotebookId id) =>
            new Args { Id = id }.CreateFragment();

        public NoteListFragment()
        {
            // Turning on HasOptionsMenu at create time is what makes OnCreateOptionsMenu run for
            // this fragment.
            OnCreateAsObservable.SubscribeWeakWithLogging(_ => HasOptionsMenu = true).AddTo(LifetimeCleanable);
            OnViewCreatedAsObservable.SubscribeWeakWithLogging(x =>
            {
                var recyclerView = x.View.FindById<RecyclerView>(Resource.Id.recyclerView);
                // The adapter is built with ViewLifecycleOwner, so it follows the view's lifetime
                // rather than the fragment's, and reads its items from the view model's Notes.
                _adapter = new NoteListAdapter<NoteListViewModel>(ViewLifecycleOwner, recyclerView, ViewModel, vm => vm.Notes);
                _adapter.SetupWithRecyclerView(recyclerView);

                var emptyView = x.View.FindById<View>(Resource.Id.empty_view);
                // The observer is registered so the empty view can follow changes in the adapter's
                // data.
                _adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterEmptyViewObserver(recyclerView, emptyView));
                // These subscriptions go into ViewCleanable so they end with this view, while the
                // enclosing subscription lives in LifetimeCleanable for the fragment's whole life.
                _adapter.ItemSelected
                    .SubscribeAsViewAction(this, item => this.StartActivityIfAttached<NoteDetailActivity>(new NoteDetailActivity.Args { Id = item.Id }))
                    .AddTo(ViewCleanable);
                // Opens the image viewer at index 0 over the note's images, with the note id
                // serialized as a parameter so the ImageDetailResult handler can turn it back into
                // a ClientNoteId.
                _adapter.AttachmentFileSelected
                    .SubscribeAsViewAction(this, item => new ImageDetailActivity.Args(item.Item1.Images, 0, true).ShowActivity(this, item.Item2, BundleSerializer.Serialize(item.Item1.Id)))
                    .AddTo(ViewCleanable);
            }).AddTo(LifetimeCleanable);
            OnResumeAsObservable.SubscribeWeakWithLogging(_ =>
            {
                // The views are looked up again on each resume because the tab margin is read
                // fresh each time.
                var recyclerView = View.FindById<RecyclerView>(Resource.Id.recyclerView);
                var emptyView = View.FindById<View>(Resource.Id.empty_view);
                // Without a MainTabActivity the margin is 0, and the value is applied as bottom
                // padding to both the list and the empty view.
                var topMargin = MainTabActivity?.GetTabTopMargin() ?? 0;
                recyclerView.SetPadding(0, 0, 0, topMargin);
                emptyView.SetPadding(0, 0, 0, topMargin);
            }).AddTo(LifetimeCleanable);
            OnDestroyViewAsObservable.SubscribeWeakWithLogging(_ =>
            {
                // Runs only when the current tab is a DiaryNoteFragment whose current child is a
                // NotebookListFragment.
                if (MainTabActivity?.CurrentContent is DiaryNoteFragment parent &&
                    parent.CurrentChild is NotebookListFragment { } childFragment)
                {
                    // Deletions are committed before the reload so that the notebook list reflects
                    // them.
                    async Task CommitAndReloadAsync()
                    {
                        await ViewModel.CommitDeletionAsync();
                        await childFragment.ViewModel.ReloadAsync();
                    }

                    // Fire-and-forget, so view destruction is not held up by the commit and
                    // reload.
                    CommitAndReloadAsync().Forget();
                }
            }).AddTo(LifetimeCleanable);

            RegisterOnViewResult<ImageDetailResult>(async result =>
            {
                // Ignores results that are not deletions and files that have no attachment id.
                if (!result.IsDelete || !result.DeleteTargetFile.AttachmentFileId.HasValue)
                    return;

                await ViewModel.DeleteAttachmentFileAsync(BundleSerializer.Deserialize<ClientNoteId>(result.SerializedParameters), result.DeleteTargetFile.AttachmentFileId.Value);
            });
            RegisterOnViewResult<NotebookEditDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                    return;

                // A null input becomes an empty string, and the outbox_name string is passed along
                // with it.
                var updateResult = await ViewModel.UpdateNotebookNameAsync(new Input(result.Input ?? "", GetString(Resource.String.outbox_name)));
                // Returns to the main thread before the message and title touch the UI.
                await UIDispatcher.OnMainThread();
                
                updateResult.DisplayMessageIfNeeded(this, false);
                // The title is refreshed only when the rename succeeded.
                if (updateResult.IsSucceeded)
                    NotifyTitleUpdated();
            });
            RegisterOnViewResult<NotebookDeleteDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                    return;

                // Passes true only when the first dialog item was picked, so the item order in
                // NotebookDeleteDialog.Create decides the meaning.
                await ViewModel.DeleteNotebookAsync(result.SelectedIndex == 0);
                await UIDispatcher.OnMainThread();
                // Leaves this screen once the notebook has been deleted.
                NavigationService?.PopFragment(true);
            });
            RegisterOnViewResult<NoteSortDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                    return;
                
                // Parameter is the sort type list given to NoteSortDialog.Create, so the index
                // maps straight back, e.g. picking the third entry yields Parameter[2].
                var selectedSortType = result.Parameter[result.SelectedIndex];
                await ViewModel.SortAndReloadAsync(selectedSortType);
            });

            RegisterMenuAction(Android.Resource.Id.Home, _ => NavigationService?.PopFragment(true));
            // Relies on Notebook having been loaded before the menu is used.
            RegisterMenuAction(Resource.Id.rename, _ => NotebookEditDialog.Create(ViewModel.Notebook!.Name).ShowAsync(this));
            RegisterMenuAction(Resource.Id.delete, _ => NotebookDeleteDialog.Create(ViewModel.InboxName).ShowAsync(this));
            // The dialog opens with the user's saved sort type preselected.
            RegisterMenuAction(Resource.Id.sort, _ => NoteSortDialog.Create(GarvivikApplication.Current.UserContext.UserAppPreference.NoteSortType.Value).ShowAsync(this));
        }

        protected override NoteListViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new NoteListViewModel(this);

        /// <summary>
        /// The load is not awaited, so the view can be set up before the notebook arrives.
        /// </summary>
        protected override void InitializeViewModel(NoteListViewModel viewModel, Args args) => viewModel.InitializeAsync(args.Id).Forget();

        protected override void SetupView(NoteListViewModel viewModel, View view)
        {
            NotifyTitleUpdated();
            // Invalidating the menu rebuilds it, which re-evaluates the delete item's visibility.
            Activity?.InvalidateOptionsMenu();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.note_list_detail, menu);

            var deleteItem = menu.FindItem(Resource.Id.delete);
            // The delete item is shown only when the view model allows deleting this notebook.
            deleteItem!.SetVisible(ViewModel.CanDeleteNotebook);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Reselecting the tab goes back to the previous fragment.
        /// </summary>
        public override void OnMainTabReselected() => NavigationService?.PopFragment(true);

        /// <summary>
        /// The main action opens the editor for a new note in this notebook.
        /// </summary>
        public override void OnMainAction() => this.StartActivityIfAttached<NoteEditActivity>(NoteEditActivity.Args.CreateNewNote(ViewModel.Id));

        public override Snackbar OnCreateSnackbarForNotification(Snackbar snackbar, InAppNotificationPayload payload)
        {
            base.OnCreateSnackbarForNotification(snackbar, payload);

            // Dismisses the snackbar on the first view destruction while its native handle is
            // still live. The subscription is handed to the callback so it is disposed once the
            // snackbar is dismissed.
            snackbar.AddCallback(new SnackbarCallback(OnDestroyViewAsObservable.FirstOrDefaultAsync().Where(x => x != null && snackbar.Handle != IntPtr.Zero).SubscribeWeakWithLogging(_ => snackbar.Dismiss())));
            return snackbar;
        }

        private class SnackbarCallback : Snackbar.Callback
        {
            private readonly IDisposable _dismissOnDestroyViewListener;

            private bool _isDisposed;

            public SnackbarCallback(IDisposable dismissOnDestroyViewListener) => _dismissOnDestroyViewListener = dismissOnDestroyViewListener;

            /// <summary>
            /// Disposes the destroy-view listener on the first dismissal only.
            /// </summary>
            public override void OnDismissed(Snackbar? transientBottomBar, int e)
            {
                // Guards against repeat OnDismissed calls, so the listener is disposed once.
                if (_isDisposed)
                    return;

                _isDisposed = true;
                _dismissOnDestroyViewListener.Dispose();
            }
        }

        public class NotebookEditDialog : SingleEditableTextDialog
        {
            /// <summary>
            /// A text-input dialog prefilled with the current notebook name.
            /// </summary>
            public static NotebookEditDialog Create(string name) => Create<NotebookEditDialog, Result>(Application.Context.GetString(Resource.String.notebook_edit_dialog_title), null, Application.Context.GetString(Resource.String.common_ok), true, inputTypes: InputTypes.ClassText, hint: Application.Context.GetString(Resource.String.notebook_edit_dialog_input_hint), initialValue: name);

            // ReSharper disable once ClassNeverInstantiated.Global
            public class Result : AnonymousResult;
        }

        public class NotebookDeleteDialog : DescriptableSingleChoiceItemsDialog
        {
            /// <summary>
            /// Item 0 is the quit option and item 1 keeps the notes, naming the inbox in its
            /// description. The result handler relies on this order.
            /// </summary>
            public static NotebookDeleteDialog Create(string inboxName) => Create<NotebookDeleteDialog, Result>(
                Application.Context.GetString(Resource.String.notebook_delete_dialog_title), Application.Context.GetString(Resource.String.notebook_delete_dialog_message), true,
                Application.Context.GetString(Resource.String.notebook_delete_dialog_select_hint),
                new[]
                {
                    new Item { MainText = Application.Context.GetString(Resource.String.notebook_delete_dialog_quit), Description = Application.Context.GetString(Resource.String.notebook_delete_dialog_quit_description) },
                    new Item { MainText = Application.Context.GetString(Resource.String.notebook_delete_dialog_keep_note), Description = string.Format(Application.Context.GetString(Resource.String.notebook_delete_dialog_keep_note_description), inboxName) }
                });

            // ReSharper disable once ClassNeverInstantiated.Global
            public class Result : AnonymousResult;
        }        
        
        public partial class NoteSortDialog : SingleChoiceItemsDialog<IReadOnlyList<NoteSortType>>
        {
            /// <summary>
            /// Offers every sort type, with the current one checked; the list is the dialog's
            /// parameter, so the picked index maps back to a sort type.
            /// </summary>
            public static NoteSortDialog Create(NoteSortType current)
            {
                // This array's order defines both the labels shown and the indices returned in the
                // Result.
                var sortTypes = (NoteSortType[])Enum.GetValues(typeof(NoteSortType));
                return Create<NoteSortDialog, Result>(sortTypes,
                    Application.Context.GetString(Resource.String.note_sort_dialog_title), true,
                    Array.ConvertAll(sortTypes, x => x.ToName()), Array.IndexOf(sortTypes, current));
            }

            // ReSharper disable once ClassNeverInstantiated.Global
            public class Result : AnonymousResult;
        }
        
        // ReSharper disable once ClassNeverInstantiated.Global
        public class Args : FragmentArgs<NoteListFragment>
        {
            /// <summary>
            /// Key 0 is the MessagePack position under which the notebook id is serialized.
            /// </summary>
            [MessagePack.Key(0)]
            public ClientNotebookId Id { get; set; }
        }
    }
}
