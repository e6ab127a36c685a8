/*
 * Fragment for editing a diary entry's body text and image attachments, driven by a
 * DiaryEditItemViewModel. The constructor wires everything up front. View-creation subscriptions
 * bind the body, the attachment list and the save-button state, and resume places the cursor.
 * Result handlers react to the image viewer, the account appeal dialog and the close confirmation,
 * and menu actions start file selection or saving. Focus requests made before the view exists are
 * parked in a field and applied once the view is created. Closing finishes the host activity,
 * either directly or after confirmation when there are unsaved changes.
 */
using Android.Views.InputMethods;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using MessagePack;
using Android.App;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    public class DiaryEditFragment : ViewModelFragmentBase<DiaryEditFragment.Args, DiaryEditItemViewModel>
    {
        protected override bool RequireApplicationStarted => true;

        protected override bool RequireReloadOnResumed => false;

        protected override int LayoutResource => Resource.Layout.FragmentDiaryEditLayout;

        private EditViewAttachmentAdapter<DiaryEditItemViewModel> _attachmentAdapter;

        /// <summary>
        /// Holds a focus request received while no view existed; null means none is pending. It is
        /// consumed and cleared in the view-created handler.
        /// </summary>
        private bool? _requestedFocus;

        public DiaryEditItemViewModel.IDiaryItem DiaryItem => TypedArguments.SerializableData.DiaryItem;

        public DiaryEditFragment()
        {
            HasOptionsMenu = true;

            // Selected files are appended to the view model. The helper is then given a condition
            // that is true when the body's top edge is above the current scroll position, and an
            // action that smooth-scrolls to the top.
            ImageSelectionDialog.RegisterResultAction(this, files =>
            {
                ViewModel.AppendAttachmentFiles(files);
                AttachmentFileHelper.NotifyAfterAttached(
                    this,
                    View.FindById<ScrollView>(Resource.Id.scroll),
                    _attachmentAdapter,
                    scroll => View.FindById<EditText>(Resource.Id.text).Top < scroll.ScrollY,
                    scroll => scroll.SmoothScrollTo(0, 0));

                return Task.CompletedTask;
            });

            // Runs for each newly created view, and subscriptions added to ViewCleanable are tied
            // to that view, so they are rebuilt here each time. Each CanSave change invalidates
            // the options menu, which makes OnCreateOptionsMenu read CanSave again for the save
            // button.
            OnViewCreatedAsObservable.SubscribeWeakWithLogging(x =>
            {
                // 操作不可にする
                ViewModel.CanSave.SubscribeWeakWithLogging(_ => ((Activity)Activity)?.InvalidateOptionsMenu()).AddTo(ViewCleanable);

                // 添付ファイル
                var list = x.View.FindById<RecyclerView>(Resource.Id.attachments_list);
                // The adapter reads its items from AttachmentFiles through the selector, and the
                // subscription below refreshes it whenever that list changes.
                _attachmentAdapter = new EditViewAttachmentAdapter<DiaryEditItemViewModel>(
                    ViewLifecycleOwner,
                    ViewModel, 
                    vm => vm.AttachmentFiles.Value);
                _attachmentAdapter.SetupWithRecyclerView(list);

                _attachmentAdapter.AttachmentFileSelected.SubscribeAsViewAction(this, item =>
                {
                    var args = new ImageDetailActivity.Args(ViewModel.AttachmentFiles.Value, item.Index, true);
                    args.ShowActivity(this, item.ImageView);
                }).AddTo(ViewCleanable);

                ViewModel.AttachmentFiles.SubscribeWeakWithLogging(_ => _attachmentAdapter.NotifyDataSetChanged())
                    .AddTo(ViewCleanable);

                // 本文
                var editBody = x.View.FindById<EditText>(Resource.Id.text);
                editBody.BindTwoWay(ViewModel.Body).AddTo(ViewCleanable);

                // Applies a focus request that arrived before the view existed; the field is
                // cleared first so the request runs only once.
                if (_requestedFocus != null)
                {
                    var requestedFocus = _requestedFocus.Value;
                    _requestedFocus = null;
                    UpdateFocus(requestedFocus);
                }
            }).AddTo(LifetimeCleanable);

            // Passes only after both a resume and a true Prepared value have been seen. On a first
            // call it puts the cursor at the end of the body text, or at 0 when the text is null.
            OnResumeAsObservable.CombineLatest(ViewModel.Prepared, (args, prepared) => (args, prepared)).Where(x => x.prepared)
                .SubscribeWeakWithLogging(x =>
                {
                    if (x.args.IsFirstCall)
                    {
                        var editBody = View.FindById<EditText>(Resource.Id.text);
                        editBody.SetSelection(editBody.Text?.Length ?? 0);
                    }
                }).AddTo(LifetimeCleanable);

            // 画像が削除されていたら削除する
            this.RegisterOnViewResult<ImageDetailResult>(result =>
            {
                if (!result.IsDelete)
                {
                    return;
                }

                // Removes the file deleted in the image viewer and refreshes the attachment list
                // directly.
                ViewModel.DeleteAttachmentFile(result.DeleteTargetFile);
                _attachmentAdapter.NotifyDataSetChanged();
            });

            // 画像アピール表示完了時
            this.RegisterOnViewResult<AccountImageAppealDialog.Result>(result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // Any result from the appeal dialog other than a cancel leads to account creation.
                this.StartActivityIfAttached<AccountCreationActivity>(new AccountCreationActivity.Args());
            });

            // 閉じる確認の結果
            this.RegisterOnViewResult<ConfirmCloseDialog.Result>(result =>
            {
                if (!result.IsCanceled)
                {
                    ((Activity)Activity)?.Finish();
                }
            });

            // 画像選択ボタン
            RegisterMenuAction(Resource.Id.action_select_files, async _ =>
            {
                // When the user context needs the appeal, that dialog replaces image selection for
                // this tap. The image selection result is handled by the action registered at the
                // top of the constructor.
                if (!this.IsAttached())
                {
                    return;
                }

                if (AccountImageAppealDialog.NeedsAppealFor(GarvivikApplication.Current.UserContext))
                {
                    await AccountImageAppealDialog.Create().ShowAsync(this);
                    return;
                }
                
                await ImageSelectionDialog.Create().ShowAsync(this);
            });

            // 保存ボタン
            RegisterMenuAction(Resource.Id.action_save, async _ =>
            {
                // After the await, execution returns to the main thread before the result message
                // is shown and, on success, the activity is finished.
                var result = await ViewModel.SaveAsync();
                await UIDispatcher.OnMainThread();

                result.DisplayMessageIfNeeded(this);
                if (result.IsSucceeded)
                {
                    ((Activity)Activity)?.Finish();
                }
            });
        }

        protected override DiaryEditItemViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new DiaryEditItemViewModel(lifecycle);
        }

        protected override void InitializeViewModel(DiaryEditItemViewModel viewModel, Args args)
        {
            viewModel.InitializeAsync(args.SerializableData).Forget();
        }

        protected override void SetupView(DiaryEditItemViewModel viewModel, View view)
        {
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_Diary_Edit_Action, menu);
            menu.SetActionViewItemSelected(this);
            // The save item uses an action view, so its inner button is enabled or disabled
            // directly from CanSave. The CanSave subscription invalidates the menu so this runs
            // again.
            var menuActionView = menu.FindItem(Resource.Id.action_save).ActionView.FindById<View>(Android.Resource.Id.Button1);
            menuActionView.Enabled = ViewModel.CanSave.Value;

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public void OnRequestClose()
        {
            // With unsaved changes the request goes through the confirmation dialog, whose result
            // handler finishes the activity unless it is canceled. Otherwise the activity finishes
            // at once.
            if (!this.IsAttached()) return;

            if (ViewModel.IsModified.Value)
            {
                ConfirmCloseDialog.Create(false).ShowAsync(this).Forget();
                return;
            }
            RequireActivity().Finish();
        }

        public class Args : FragmentArgs<DiaryEditFragment>
        {
            [Key(0)]
            public DiaryEditItemViewModel.SerializableData SerializableData { get; set; }

            /// <summary>
            /// Wraps the given item in new serializable data, which InitializeViewModel passes to
            /// the view model.
            /// </summary>
            public static Args FromDiaryItem(in DiaryEditItemViewModel.IDiaryItem diaryItem)
            {
                return new Args()
                {
                    SerializableData = new DiaryEditItemViewModel.SerializableData()
                    {
                        DiaryItem = diaryItem
                    }
                };
            }
        }

        public class ConfirmCloseDialog : OkCancelDialog
        {
            public static ConfirmCloseDialog Create(bool isNew)
            {
                return Create<ConfirmCloseDialog, Result>(
                    string.Empty,
                    Android.App.Application.Context.GetString(isNew
                        ? Resource.String.diary_edit_close_title_new
                        : Resource.String.diary_edit_close_title),
                    Android.App.Application.Context.GetString(isNew
                        ? Resource.String.diary_edit_close_message_new
                        : Resource.String.diary_edit_close_message),
                    null);
            }

            public class Result : AnonymousResult
            {
            }
        }

        public void UpdateFocus(bool hasFocus)
        {
            // If the view has not been created yet, the request is stored and applied from the
            // view-created handler.
            var editBody = View?.FindViewById<EditText>(Resource.Id.text);
            if (editBody == null)
            {
                _requestedFocus = hasFocus;
                return;
            }

            UpdateFocus(editBody, hasFocus);
        }

        private void UpdateFocus(EditText text, bool hasFocus)
        {
            if (!this.IsAttached())
            {
                return;
            }

            // To focus, the body requests focus and the soft keyboard is asked for implicitly. To
            // unfocus, the keyboard is hidden using the window token of the activity's currently
            // focused view, skipped when there is none, and the body's focus is cleared.
            if (hasFocus)
            {
                text.RequestFocus();
                InputMethodManager.FromContext(RequireContext())?.ShowSoftInput(text, ShowFlags.Implicit);
            }
            else
            {
                var currentToken = ((Activity)Activity)?.CurrentFocus?.WindowToken;
                if (currentToken != null)
                {
                    InputMethodManager.FromContext(RequireContext())
                        ?.HideSoftInputFromWindow(currentToken, HideSoftInputFlags.None);
                }
                text.ClearFocus();
            }
        }        
    }
}
