/*
 * Shows one saved note read-only: its title, its body with links made clickable, a notebook button
 * and a strip of attachment thumbnails. The toolbar menu adds images, opens the editor or deletes
 * the note. OnViewCreated binds the views and the attachment adapter, and SetupView copies the
 * view model's note, notebook and attachments into them. The constructor registers handlers for
 * results from dialogs and from ImageDetailActivity. Each handler calls the view model, then
 * awaits UIDispatcher.OnMainThread before it opens a dialog or finishes the activity.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Procedures.Attachment;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [UsedImplicitly]
    [Activity(Label = "@string/view_diarynote_note_detail", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NoteDetailActivity : ViewModelActivityBase<NoteDetailActivity.Args, NoteDetailViewModel>
    {
        protected override bool RequireApplicationStarted => true;
        protected override int LayoutResource { get; } = Resource.Layout.activity_note_detail;
        protected override ToolbarType ToolbarType => ToolbarType.Back;

        /// <summary>
        /// Up navigation rebuilds the MainTabActivity state carried in Args when there is one;
        /// otherwise it falls back to the default parent intent.
        /// </summary>
        public override Intent SupportParentActivityIntent => Arguments?.ParentMainTabActivityArgs?.ToIntent(this) ?? base.SupportParentActivityIntent;

        protected override NoteDetailViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new NoteDetailViewModel(lifecycle);

        /// <summary>
        /// A null args throws instead of loading with no note id. The initialization task is
        /// started but not awaited, so this method returns before loading ends.
        /// </summary>
        protected override void InitializeViewModel(NoteDetailViewModel viewModel, Args args) => viewModel.InitializeAsync(
            args?.Id ?? throw new ArgumentNullException(nameof(args))).Forget();

        private DetailViewAttachmentAdapter<NoteDetailViewModel> _attachmentsAdapter = null!;

        private MaterialButton _notebookSelectionButton = null!;
        private TextView _titleTextView = null!;
        private TextView _bodyTextView = null!;

        private RecyclerView _attachmentsRecyclerView = null!;

        protected override void OnViewCreated()
        {
            _titleTextView = FindViewById<TextView>(Resource.Id.titleTextView);
            _bodyTextView = FindViewById<TextView>(Resource.Id.bodyTextView);

            _attachmentsRecyclerView = FindViewById<RecyclerView>(Resource.Id.attachmentsRecyclerView);
            // The list selector ignores its argument and reads ViewModel.AttachmentFiles directly,
            // so the adapter always sees the view model's current list.
            _attachmentsAdapter = new DetailViewAttachmentAdapter<NoteDetailViewModel>(
                ViewLifecycleOwner,
                ViewModel,
                x => ViewModel.AttachmentFiles);
            // Tapping a thumbnail opens ImageDetailActivity at the tapped index and passes the
            // tapped ImageView along. The subscription is added to LifetimeCleanable so it is
            // disposed with the activity's lifetime.
            _attachmentsAdapter.AttachmentFileSelected.SubscribeAsViewAction(this, x => new ImageDetailActivity.Args(ViewModel.AttachmentFiles, x.Index, true).ShowActivity(this, x.ImageView, null)).AddTo(LifetimeCleanable);
            _attachmentsAdapter.SetupWithRecyclerView(_attachmentsRecyclerView);

            _notebookSelectionButton = FindViewById<MaterialButton>(Resource.Id.notebookSelectionButton);
            _notebookSelectionButton.ClickAsViewAction(this, async () =>
            {
                // Before a notebook is loaded there is nothing to change, so the click is ignored.
                if (ViewModel.Notebook == null)
                {
                    return;
                }

                var notebooks = await ViewModel.GetNotebooks();

                // GetNotebooks can resume on another thread, and the dialog must be created on the
                // main thread.
                await UIDispatcher.OnMainThread();

                var dialog = NotebookSelectionDialog.Create(this, notebooks);
                await dialog.ShowAsync(this);
            }, ExecutingViewState.KeepCurrent);
        }

        protected override void SetupView(NoteDetailViewModel viewModel)
        {
            _notebookSelectionButton.SetCompoundDrawablesRelativeWithIntrinsicBounds(
                ContextCompat.GetDrawable(this, viewModel.NotebookIsInbox ? Resource.Drawable.ic_inbox_24 : Resource.Drawable.ic_notebook),
                null,
                ContextCompat.GetDrawable(this, Resource.Drawable.ic_navigation_arrow_down),
                null);
            // Notebook is assumed to be loaded by this point; a null here throws.
            _notebookSelectionButton.Text = viewModel.Notebook!.Name;
            _titleTextView.Text = viewModel.Note.Title;
            _bodyTextView.Text = viewModel.Note.Body;
            _bodyTextView.SetSelectedAutoLink();

            // The attachment list is hidden when the note has no attachments.
            _attachmentsRecyclerView.Visibility = viewModel.AttachmentFiles.Any().ToViewState();
        }

        [MessagePackObject]
        public class Args : ActivityArgs<NoteDetailActivity>
        {
            /// <summary>
            /// The Key numbers fix the MessagePack field order, so renumbering them breaks args
            /// that are already serialized.
            /// </summary>
            [Key(0)]
            public ClientNoteId Id { get; set; }
            [Key(1)]
            public MainTabActivity.Args? ParentMainTabActivityArgs { get; set; }
        }

        public NoteDetailActivity()
        {
            // Picked images are saved through the view model and the note is reloaded. After the
            // adapter updates, the view scrolls back to the top if the user had scrolled past the
            // body's top edge. For example, with body Top 400 and ScrollY 600, 400 < 600 is true,
            // so it scrolls to 0.
            ImageSelectionDialog.RegisterResultAction(this, async files =>
            {
                await ViewModel.AppendAttachmentFilesAsync(files);
                await ViewModel.ReloadAsync();

                await UIDispatcher.OnMainThread();

                this.NotifyAfterAttached(FindViewById<NestedScrollView>(Resource.Id.scroll), _attachmentsAdapter, scroll => _bodyTextView.Top < scroll.ScrollY, scroll => scroll.SmoothScrollTo(0, 0));
            });

            this.RegisterOnViewResult<NoteDeleteDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                await ViewModel.DeleteNoteAsync();

                await UIDispatcher.OnMainThread();

                // The activity closes only after the delete has completed.
                Finish();
            });

            this.RegisterOnViewResult<NotebookSelectionDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                var items = result.Parameter!;
                // An index at or past items.Count does not name a listed notebook, so it opens the
                // creation dialog instead. For example, with 3 notebooks, index 3 leads to
                // creation.
                if (result.SelectedIndex >= items.Count)
                {
                    await UIDispatcher.OnMainThread();

                    await NotebookCreationDialog.Create().ShowAsync(this);
                    return;
                }

                await ViewModel.UpdateNotebookAsync(items[result.SelectedIndex]);
            });

            this.RegisterOnViewResult<NotebookCreationDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // A null input is sent as an empty string. Any failure is reported by
                // DisplayMessageIfNeeded rather than thrown here.
                var createResult = await ViewModel.CreateAndUpdateNotebookAsync(result.Input ?? "");

                await UIDispatcher.OnMainThread();

                createResult.DisplayMessageIfNeeded(this);
            });

            this.RegisterOnViewResult<ImageDetailResult>(async result =>
            {
                // Only a delete request for a file that already has an AttachmentFileId removes
                // anything; other results are ignored.
                if (!result.IsDelete || !result.DeleteTargetFile.AttachmentFileId.HasValue)
                {
                    return;
                }

                await ViewModel.DeleteAttachmentFileAsync(result.DeleteTargetFile.AttachmentFileId.Value);
            });

            this.RegisterOnViewResult<AccountImageAppealDialog.Result>(result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                StartActivity(new AccountCreationActivity.Args().ToIntent(this));
            });

            RegisterMenuAction(Resource.Id.menu_note_add_image, async _ =>
            {
                // Users for whom an appeal is needed get the account dialog instead of the image
                // picker. Accepting that dialog opens AccountCreationActivity through the handler
                // above.
                if (AccountImageAppealDialog.NeedsAppealFor(GarvivikApplication.Current.UserContext))
                {
                    await AccountImageAppealDialog.Create().ShowAsync(this);
                    return;
                }

                await ImageSelectionDialog.Create().ShowAsync(this);
            });

            RegisterMenuAction(Resource.Id.menu_note_edit, _ => StartActivity(NoteEditActivity.Args.CreateModify(ViewModel.Id).ToIntent(this)));
            RegisterMenuAction(Resource.Id.menu_note_delete, _ => NoteDeleteDialog.Create(this).ShowAsync(this));
        }

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            MenuInflater.Inflate(Resource.Menu.toolbar_menu_note, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// OK/Cancel confirmation before the note is deleted. Its Result type is what lets the
        /// constructor's handler pick out this dialog's answer.
        /// </summary>
        public class NoteDeleteDialog : OkCancelDialog
        {
            public static NoteDeleteDialog Create(Context context)
                => Create<NoteDeleteDialog, Result>(
                    context.Resources!.GetString(Resource.String.common_confirm_folder_delete),
                    context.Resources!.GetString(Resource.String.common_confirm_folder_delete_detail),
                    context.Resources!.GetString(Resource.String.common_delete));

            public class Result : AnonymousResult
            {
            }
        }
    }
}
