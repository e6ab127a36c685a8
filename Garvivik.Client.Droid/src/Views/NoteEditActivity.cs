/*
 * Creates a new note or edits an existing one through title and body edit fields, a notebook
 * button and an attachment list. Notebook choices and attachment changes go only into the view
 * model. The note is written only when the save menu runs UpdateAsync, and the activity finishes
 * only if that succeeds. Attachments are added and removed synchronously on the view model, after
 * which the adapter is notified directly. Back and Up both go through CloseWithDataCheck, which
 * compares the fields with the view model and asks for confirmation before discarding changes.
 * PrepareSaveInstanceState hands the current text to the view model.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Procedures.Attachment;
using MessagePack;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// The window resizes around the keyboard, and the keyboard is shown on entry so typing can
    /// start at once.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateVisible, ScreenOrientation = ScreenOrientation.Portrait)]
    public class NoteEditActivity : ViewModelActivityBase<NoteEditActivity.Args, NoteEditViewModel>
    {
        protected override bool RequireApplicationStarted => true;
        protected override ToolbarType ToolbarType => ToolbarType.Close;
        protected override bool RequireReloadOnResumed => false;

        protected override int LayoutResource { get; } = Resource.Layout.activity_note_edit;

        protected override NoteEditViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new NoteEditViewModel(lifecycle);

        /// <summary>
        /// EditorParameters selects editing, creating or filling from an intent (see the Args
        /// factories). The initialization task is started and not awaited.
        /// </summary>
        protected override void InitializeViewModel(NoteEditViewModel viewModel, Args args) =>
            viewModel.InitializeAsync(args.EditorParameters).Forget();

        private EditViewAttachmentAdapter<NoteEditViewModel> _attachmentsAdapter = null!;

        private MaterialButton _notebookSelectionButton = null!;
        private EditText _titleEditText = null!;
        private EditText _bodyEditText = null!;

        private RecyclerView _attachmentsRecyclerView = null!;

        protected override void OnViewCreated()
        {
            _titleEditText = FindViewById<EditText>(Resource.Id.titleEditText);
            _bodyEditText = FindViewById<EditText>(Resource.Id.bodyEditText);

            // Unlike the detail screen, the adapter reads the list through its lambda argument.
            _attachmentsAdapter = new EditViewAttachmentAdapter<NoteEditViewModel>(
                ViewLifecycleOwner,
                ViewModel,
                x => x.AttachmentFiles);
            _attachmentsAdapter.AttachmentFileSelected.SubscribeAsViewAction(this, x => new ImageDetailActivity.Args(ViewModel.AttachmentFiles, x.Index, true).ShowActivity(this, x.ImageView, null)).AddTo(LifetimeCleanable);

            _attachmentsRecyclerView = FindViewById<RecyclerView>(Resource.Id.attachmentsRecyclerView);
            _attachmentsAdapter.SetupWithRecyclerView(_attachmentsRecyclerView);

            _notebookSelectionButton = FindViewById<MaterialButton>(Resource.Id.notebookSelectionButton);
            // The flow matches the detail screen. A null Notebook ignores the click, and the
            // dialog is built on the main thread after the notebooks load.
            _notebookSelectionButton.ClickAsViewAction(this, async () =>
            {
                if (ViewModel.Notebook == null)
                {
                    return;
                }

                var notebooks = await ViewModel.GetNotebooksAsync();

                await UIDispatcher.OnMainThread();

                var dialog = NotebookSelectionDialog.Create(this, notebooks);
                await dialog.ShowAsync(this);

            }, ExecutingViewState.KeepCurrent);

            // Tapping the focus area moves focus to the body and asks the input method to show the
            // keyboard with the implicit flag.
            FindViewById(Resource.Id.focusView).ClickAsViewAction(this, () =>
            {
                _bodyEditText.RequestFocus();
                InputMethodManager.FromContext(this)!.ShowSoftInput(_bodyEditText, ShowFlags.Implicit);
            }, ExecutingViewState.KeepCurrent);
        }

        protected override void SetupView(NoteEditViewModel viewModel)
        {
            // The window title depends on IsCreate: one string for a new note, another for
            // changing an existing one.
            Title = GetString(viewModel.IsCreate ? Resource.String.noteedit_title_create : Resource.String.noteedit_title_modify);

            _notebookSelectionButton.SetCompoundDrawablesRelativeWithIntrinsicBounds(
                ContextCompat.GetDrawable(this, viewModel.NotebookIsInbox ? Resource.Drawable.ic_inbox_24 : Resource.Drawable.ic_notebook),
                null,
                ContextCompat.GetDrawable(this, Resource.Drawable.ic_navigation_arrow_down),
                null);
            _notebookSelectionButton.Text = viewModel.Notebook!.Name;
            _titleEditText.Text = viewModel.NoteTitle;
            _bodyEditText.Text = viewModel.NoteBody;
            // Puts the caret at the end of the body; a null Text gives position 0.
            _bodyEditText.SetSelection(_bodyEditText.Text?.Length ?? 0);
        }

        protected override void PrepareSaveInstanceState()
        {
            // The fields' current text is stored in the view model, with nulls turned into empty
            // strings.
            ViewModel.SetIntermediateData(_titleEditText.Text ?? "", _bodyEditText.Text ?? "");
        }

        public NoteEditActivity()
        {
            // Nothing here is awaited, so the handler returns a completed task. The adapter is
            // notified before the scroll check, which returns to the top when the body's top edge
            // has been scrolled past.
            ImageSelectionDialog.RegisterResultAction(this, files =>
            {
                ViewModel.AppendAttachmentFiles(files);
                _attachmentsAdapter.NotifyDataSetChanged();

                this.NotifyAfterAttached(FindViewById<NestedScrollView>(Resource.Id.scroll), _attachmentsAdapter, scroll => _bodyEditText.Top < scroll.ScrollY, scroll => scroll.SmoothScrollTo(0, 0));
                return Task.CompletedTask;
            });

            this.RegisterOnViewResult<ConfirmCloseDialog.Result>(result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // Only a confirmed discard closes the screen; cancelling keeps the edits.
                Finish();
            });

            this.RegisterOnViewResult<ImageDetailResult>(result =>
            {
                if (!result.IsDelete)
                {
                    return;
                }

                // Unlike the detail screen, every delete request is applied, including files with
                // no AttachmentFileId. The adapter is then notified so the removed item
                // disappears.
                ViewModel.DeleteAttachmentFile(result.DeleteTargetFile);
                _attachmentsAdapter.NotifyDataSetChanged();
            });

            this.RegisterOnViewResult<NotebookSelectionDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                var items = result.Parameter!;
                // An index at or past items.Count does not name a listed notebook, so the creation
                // dialog opens instead of a notebook update.
                if (result.SelectedIndex >= items.Count)
                {
                    await UIDispatcher.OnMainThread();

                    await NotebookCreationDialog.Create().ShowAsync(this);
                    return;
                }

                await ViewModel.UpdateIntermediateNotebookAsync(items[result.SelectedIndex]);

                await UIDispatcher.OnMainThread();

                // Only the button text is refreshed here, on the main thread, after the view model
                // holds the new notebook.
                _notebookSelectionButton.Text = ViewModel.Notebook!.Name;
            });

            this.RegisterOnViewResult<NotebookCreationDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                var createResult = await ViewModel.CreateAndUpdateNotebookAsync(result.Input ?? "");
                await UIDispatcher.OnMainThread();

                createResult.DisplayMessageIfNeeded(this);

                // The button shows the new notebook only after a successful creation; failures are
                // reported by DisplayMessageIfNeeded.
                if (createResult.IsSucceeded)
                {
                    _notebookSelectionButton.Text = ViewModel.Notebook!.Name;
                }
            });

            this.RegisterOnViewResult<AccountImageAppealDialog.Result>(result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                StartActivity(new AccountCreationActivity.Args().ToIntent(this));
            });

            RegisterMenuAction(Resource.Id.menu_save, async _ =>
            {
                // Saves the fields as they are now, with null text sent as empty strings. On
                // failure the message is shown and the editor stays open.
                var result = await ViewModel.UpdateAsync(_titleEditText.Text ?? "", _bodyEditText.Text ?? "");

                await UIDispatcher.OnMainThread();

                result.DisplayMessageIfNeeded(this);
                if (result.IsSucceeded)
                {
                    Finish();
                }
            });

            RegisterMenuAction(Resource.Id.menu_add_image, async _ =>
            {
                if (AccountImageAppealDialog.NeedsAppealFor(GarvivikApplication.Current.UserContext))
                {
                    await AccountImageAppealDialog.Create().ShowAsync(this);
                    return;
                }

                await ImageSelectionDialog.Create().ShowAsync(this);
            });
        }

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            MenuInflater.Inflate(Resource.Menu.toolbar_menu_note_edit, menu);

            menu?.SetActionViewItemSelected(this);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Up is routed through the same unsaved-changes check as back. Returning false means the
        /// system's own up navigation is not reported as handled.
        /// </summary>
        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return false;
        }

        /// <summary>
        /// The base back handling is not called, so the activity closes only through Finish here or
        /// in the confirmation result handler.
        /// </summary>
        public override void OnBackPressed()
        {
            CloseWithDataCheck().Forget();
        }

        /// <summary>
        /// If the view model reports changed text, the confirmation dialog is shown and closing
        /// waits for its result. Unchanged data closes at once.
        /// </summary>
        private async Task CloseWithDataCheck()
        {
            var isChanged = await ViewModel.IsDataChangedAsync(_titleEditText.Text ?? "", _bodyEditText.Text ?? "");
            if (isChanged)
            {
                await ConfirmCloseDialog.Create(this, ViewModel.IsCreate).ShowAsync(this);
                return;
            }

            Finish();
        }

        [MessagePackObject]
        public class Args : ActivityArgs<NoteEditActivity>, IOutsider
        {
            /// <summary>
            /// Key(0) fixes the MessagePack position of the editor parameters.
            /// </summary>
            [Key(0)]
            public NoteEditViewModel.IEditorParameters EditorParameters { get; set; } = null!;

            /// <summary>
            /// The factories wrap one of three EditorParameters kinds: edit by note id, create in
            /// an optional notebook, or build from an incoming intent.
            /// </summary>
            public static Args CreateModify(ClientNoteId id) => new Args {EditorParameters = new NoteEditViewModel.EditorParameters.Edit(id)};

            public static Args CreateNewNote(ClientNotebookId? id) => new Args {EditorParameters = new NoteEditViewModel.EditorParameters.Create(id)};

            public static Args FromIntent(Intent intent) => new Args {EditorParameters = new NoteEditViewModel.EditorParameters.FromIntent(intent)};

            [IgnoreMember]
            OutsiderType IOutsider.OutsiderType => OutsiderType.NoteEdit;

            /// <summary>
            /// Requests to move to another outsider screen are answered with Ignore while this
            /// editor is open.
            /// </summary>
            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args) => OutsiderTransitionPermission.Ignore;
        }

        public class ConfirmCloseDialog : OkCancelDialog
        {
            /// <summary>
            /// Has an empty title. The message and the OK label use the discard-new-note strings
            /// when isNew is true, and the discard-edit strings otherwise.
            /// </summary>
            public static ConfirmCloseDialog Create(Context context, bool isNew)
                => Create<ConfirmCloseDialog, Result>("", context.GetString(isNew ? Resource.String.common_confirm_discard_add : Resource.String.common_confirm_discard_edit), context.GetString(isNew ? Resource.String.common_discard_add : Resource.String.common_discard_edit));

            public class Result : AnonymousResult
            {
            }
        }
    }
}
