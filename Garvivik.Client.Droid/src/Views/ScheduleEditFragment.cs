/*
 * Drives the screen that creates or edits one schedule entry and hands the outcome back to
 * whichever activity hosts it. The constructor registers, once per fragment, handlers for every
 * dialog and activity result and for the save and attach menu items; these handlers push the
 * user's choices into the view model. OnViewCreated builds the attachment adapter and one
 * PropertyView row per generator, then wires the title, all-day switch and date control. SetupView
 * subscribes views to view-model observables and binds the rows that OnViewCreated placed in
 * _propertyViews. CloseCore writes an activity result chosen by Args.ParentType and finishes the
 * host activity.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using static Garvivik.Client.Logics.Domains.DateTimeEditor;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Logics.Procedures.Reminder;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// スケジュール編集用の Fragment です。
    /// </summary>
    public class ScheduleEditFragment
        : ViewModelFragmentBase<ScheduleEditFragment.Args, ScheduleEditViewModel>
        , ICalendarItemCreationFragment
    {
        /// <summary>
        /// Each generator wraps one freshly created OneLineListItem, and this order is the row
        /// order in the properties layout. The Label row comes first; the detail filter in
        /// SetupView finds that row and uses its height as the filter's top margin, so the filter
        /// covers only the rows below it.
        /// </summary>
        private static readonly IReadOnlyList<Func<OneLineListItem, PropertyView>> _propertyViewGenerators = new Func<OneLineListItem, PropertyView>[]
        {
            x => new PropertyView.Label(x),
            x => new PropertyView.Calendar(x),
            x => new PropertyView.Reminder(x),
            x => new PropertyView.Routine(x),
        };

        /// <summary>
        /// Set in OnViewCreated and null before that; the image-selection handler returns early
        /// while it is null, so files picked before the view exists are dropped.
        /// </summary>
        private EditViewAttachmentAdapter<ScheduleEditViewModel> _attachmentAdapter;

        /// <summary>
        /// Filled in OnViewCreated, bound to the view model in SetupView, and disposed and emptied
        /// when the view is destroyed, so each view instance gets its own rows.
        /// </summary>
        private readonly List<PropertyView> _propertyViews = new List<PropertyView>();

        /// <summary>
        /// Passed to ShowOnRunningAsync when the template/history sheet is opened; SetupView
        /// registers a disposable that sets its content to null when the setup subscriptions are
        /// cleaned up.
        /// </summary>
        private readonly SerialDisposable _pendingShowScheduleTemplateHistoryBottomSheetDialog = new SerialDisposable();

        protected override int LayoutResource => Resource.Layout.fragment_schedule_edit;

        protected override bool RequireApplicationStarted => true;

        /// <summary>
        /// Exposes the same view model through the creation-fragment interface that the hosting
        /// code uses.
        /// </summary>
        ICalendarItemCreationTargetViewModel ICalendarItemCreationFragment.ViewModel => ViewModel;

        protected override ScheduleEditViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new ScheduleEditViewModel(this);

        /// <summary>
        /// Throws ArgumentNullException when args or args.Data is null. The initialization task is
        /// handed to Forget instead of being awaited, so this returns before loading finishes;
        /// other methods check observables such as IsAllday and DateTimes for null for this reason.
        /// </summary>
        protected override void InitializeViewModel(ScheduleEditViewModel viewModel, Args args)
        {
            var data = args?.Data ?? throw new ArgumentNullException(nameof(Args.Data));
            viewModel.InitializeAsync(data).Forget();
        }

        protected override string ResolveStringResource(int stringResourceId)
            => Application.Context.GetString(stringResourceId);

        public ScheduleEditFragment()
        {
            // Turning on HasOptionsMenu at creation makes the host call OnCreateOptionsMenu, which
            // inflates the save and attach items handled below.
            OnCreateAsObservable
                .SubscribeWeakWithLogging(_ => { HasOptionsMenu = true; })
                .AddTo(LifetimeCleanable);

            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(_ => { OnViewCreated(); })
                .AddTo(LifetimeCleanable);

            // Disposing each row ends the bindings made in PropertyView.Initialize together with
            // the view. Clearing the list stops a later SetupView from binding rows that belong to
            // a destroyed view.
            OnDestroyViewAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    foreach (var propertyView in _propertyViews)
                    {
                        propertyView.Dispose();
                    }
                    _propertyViews.Clear();
                })
                .AddTo(LifetimeCleanable);

            // Runs when images are picked. It opens the detail section so the attachment list is
            // shown, adds the files, and lets NotifyAfterAttached scroll when the first predicate
            // holds. The predicate checks whether the list's top lies below the visible area: with
            // top 1500, scroll height 800 and ScrollY 600, 1500 - 800 = 700 > 600, so it scrolls
            // smoothly to the list's bottom edge.
            ImageSelectionDialog.RegisterResultAction(this, files =>
            {
                if (_attachmentAdapter is null) return Task.CompletedTask;

                if (ViewModel.ShowDetail != null)
                {
                    ViewModel.ShowDetail.Value = true;
                }
                ViewModel.AddAttachmentFiles(files);

                var attachmentsRecyclerView = View.FindById<RecyclerView>(Resource.Id.schedule_edit_attachments);
                AttachmentFileHelper.NotifyAfterAttached<Args, ScheduleEditViewModel, NestedScrollView>(
                    this,
                    View.FindById<NestedScrollView>(Resource.Id.schedule_edit_content_scroll),
                    _attachmentAdapter,
                    scroll => attachmentsRecyclerView.Top - scroll.Height > scroll.ScrollY,
                    scroll => { scroll.SmoothScrollTo(0, attachmentsRecyclerView.Bottom); }
                );

                return Task.CompletedTask;
            });

            // Accepting the premium appeal opens plan guidance; cancelling does nothing.
            this.RegisterOnViewResult<PremiumScheduleTemplateCreatingAppealDialog.Result>(result =>
            {
                if (result.IsCanceled) return;

                this.StartActivityIfAttached<PlanGuidanceActivity>(new PlanGuidanceActivity.Args());
            });

            // Confirmation from ConfirmCloseDialog closes as cancelled, which drops the unsaved
            // edits.
            this.RegisterOnViewResult<ConfirmCloseDialog.Result>(result =>
            {
                if (result.IsCanceled) return;

                CloseCore(true, null);
            });

            this.RegisterOnViewResult<ImageDetailResult>(result =>
            {
                if (!result.IsDelete) return;

                ViewModel.RemoveAttachmentFile(result.DeleteTargetFile);
            });

            // Handles the scope picker opened by the save menu for SelectableScheduleSave.
            // Parameter is the scope array given to SelectionSaveDialog.Create, so SelectedIndex
            // picks one scope. The code returns to the main thread before showing messages. The
            // fragment closes on success, and also on failure when the result data sets
            // RequireClose; otherwise it stays open for another try.
            this.RegisterOnViewResult<SelectionSaveDialog.Result>(async result =>
            {
                if (result.IsCanceled) return;

                var scope = result.Parameter[result.SelectedIndex];
                var saveResult = await ViewModel.SaveWithScopeAsync(scope);
                await UIDispatcher.OnMainThread();
                saveResult.DisplayMessageIfNeeded(this);
                if (!saveResult.IsSucceeded && !(saveResult.Data?.RequireClose ?? false)) return;

                CloseCore(false, saveResult.Message);
            });

            this.RegisterOnViewResult<AccountImageAppealDialog.Result>(result =>
            {
                if (result.IsCanceled) return;

                this.StartActivityIfAttached<AccountCreationActivity>(new AccountCreationActivity.Args());
            });

            // The animation is reset before the cancel check, so the date layout and detail filter
            // are restored on cancel as well. A schedule always needs dates, so an undefined
            // result throws instead of clearing them.
            this.RegisterOnViewResult<DateTimePickerActivity.DateTimePickerResult>(result =>
            {
                result.ResetAnimation(
                    View.FindById<View>(Resource.Id.schedule_edit_date_layout),
                    View.FindById<View>(Resource.Id.schedule_edit_show_detail_filter));
                if (result.IsCanceled) return;
                if (result.IsUndefined) throw new InvalidOperationException("予定の日付を未設定にすることはできません");

                ViewModel.ChangeDateTimes(result.IsAllday, new EditorScheduleTerm(result.Start, result.Due)).DisplayMessageIfNeeded(this);
            });

            // When NeedsAppealFor is true for the current user context, the account appeal dialog
            // is shown instead of the image picker, and accepting it opens account creation
            // through the handler registered above.
            RegisterMenuAction(Resource.Id.schedule_edit_attach, async _ =>
            {
                if (AccountImageAppealDialog.NeedsAppealFor(GarvivikApplication.Current.UserContext))
                {
                    await AccountImageAppealDialog.Create().ShowAsync(this);
                    return;
                }

                await ImageSelectionDialog.Create().ShowAsync(this);
            });

            // RequestSave checks the input synchronously and reports failures itself. A
            // SimpleScheduleSave is saved at once and closes like the scope handler does. A
            // SelectableScheduleSave shows the scope picker with each candidate's Scope, and the
            // save continues in the SelectionSaveDialog handler. Any other result type is ignored.
            RegisterMenuAction(Resource.Id.schedule_edit_save, async _ =>
            {
                var requestResult = ViewModel.RequestSave().DisplayMessageIfNeeded(this);
                if (!requestResult.IsSucceeded) return;

                switch (requestResult.Data)
                {
                    case SimpleScheduleSave simpleSave:
                        var saveResult = await ViewModel.ExecuteSave(simpleSave);
                        await UIDispatcher.OnMainThread();
                        saveResult.DisplayMessageIfNeeded(this);
                        if (saveResult.IsSucceeded || (saveResult.Data?.RequireClose ?? false))
                        {
                            CloseCore(false, saveResult.Message);
                        }
                        break;
                    case SelectableScheduleSave selectableSave:
                        await SelectionSaveDialog.Create(selectableSave.Select(y => y.Scope).ToArray()).ShowAsync(this);
                        break;
                }
            });

            // The calendar change result is shown after switching to the main thread.
            CalendarSelectionDialog.RegisterResultAction(this, async (type, id) =>
            {
                var result = ViewModel.ChangeCalendar(type, id);
                await UIDispatcher.OnMainThread();
                result.DisplayMessageIfNeeded(this);
            });

            // An index one past the last label (for example 3 when Parameter holds three labels)
            // opens the label-creation dialog with a suggested color and the colors to choose
            // from. Any other index applies that label directly.
            this.RegisterOnViewResult<CalendarLabelSelectionDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;

                if (x.SelectedIndex == x.Parameter.Count)
                {
                    var (color, colors) = await ViewModel.GetLabelColorForCreationAsync();
                    await CalendarLabelEditDialog.CreateForCreation(color, colors).ShowAsync(this);
                }
                else
                {
                    ViewModel.ChangeLabel(x.Parameter[x.SelectedIndex]).DisplayMessageIfNeeded(this);
                }
            });

            // Only the creation dialog leads here, which the assertion on a null Parameter checks.
            // A null name is sent as an empty string, and the new label is applied only when
            // creation succeeds.
            this.RegisterOnViewResult<CalendarLabelEditDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;

                Logger.Assert(x.Parameter == null, "");
                var creationResult = await ViewModel.CreateCalendarLabelAsync(x.Name ?? "", x.SelectedColor);
                await UIDispatcher.OnMainThread();
                creationResult.DisplayMessageIfNeeded(this);
                if (!creationResult.IsSucceeded) return;

                ViewModel.ChangeLabel(creationResult.Data).DisplayMessageIfNeeded(this);
            });

            // The routine editor result is applied as it stands, and any message is shown.
            this.RegisterOnViewResult<RoutineEditActivity.RoutineEditResult>(x =>
            {
                ViewModel.ChangeRoutine(x.RoutineParameters).DisplayMessageIfNeeded(this);
            });

            // The all-day and timed reminder pickers both return selections in the same shape, so
            // both handlers hand them straight to ChangeReminders.
            this.RegisterOnViewResult<AlldayReminderSingleSelectionActivity.Result>(x =>
            {
                ViewModel.ChangeReminders(x.ReminderSelections);
            });

            this.RegisterOnViewResult<ScheduleReminderSingleSelectionActivity.Result>(x =>
            {
                ViewModel.ChangeReminders(x.ReminderSelections);
            });

            // The arrow is rotated back to 0 for every result state, undoing the 180-degree turn
            // made when the sheet opens. TemplateNew opens the template editor with a null Id when
            // CanCreateNewTemplateAsync allows it, and otherwise shows the premium appeal. A
            // selected template without an id is ignored.
            this.RegisterOnViewResult<ScheduleTemplateHistoryBottomSheetDialog.Result>(async result =>
            {
                var arrow = View.FindViewById<View>(Resource.Id.schedule_edit_template_history_arrow);
                ViewCompat.Animate(arrow).SetDuration(200).Rotation(0f).Start();

                switch (result.State)
                {
                    case ScheduleTemplateHistoryBottomSheetDialog.ResultState.TemplateNew:
                        if (await ViewModel.CanCreateNewTemplateAsync())
                        {
                            this.StartActivityIfAttached<ScheduleTemplateEditActivity>(new ScheduleTemplateEditActivity.Args
                            {
                                Id = null,
                            });
                        }
                        else
                        {
                            await PremiumScheduleTemplateCreatingAppealDialog.Create().ShowAsync(this);
                        }
                        break;
                    case ScheduleTemplateHistoryBottomSheetDialog.ResultState.TemplateSelected:
                        if (result.SelectedTemplateId.HasValue)
                        {
                            await ViewModel.ApplyTemplateAsync(result.SelectedTemplateId.Value);
                        }
                        break;
                    case ScheduleTemplateHistoryBottomSheetDialog.ResultState.HistorySelected:
                        await ViewModel.ApplyHistoryAsync(result.SelectedHistoryId, result.SelectedExternalHistoryId);
                        break;
                }
            });
        }

        /// <summary>
        /// Returns without building anything when the fragment is detached, leaving
        /// _attachmentAdapter null and the rows empty.
        /// </summary>
        private void OnViewCreated()
        {
            if (!this.IsAttached("Fragment がアタッチされていません")) return;

            _attachmentAdapter = new EditViewAttachmentAdapter<ScheduleEditViewModel>(ViewLifecycleOwner, ViewModel, vm => vm.AttachmentFiles.Value);
            _attachmentAdapter.SetupWithRecyclerView(View.FindById<RecyclerView>(Resource.Id.schedule_edit_attachments));
            _attachmentAdapter.AttachmentFileSelected
                .SubscribeAsViewAction(this, x =>
                {
                    // Tapping an attachment opens the image viewer with the whole file list and
                    // the tapped index. A delete from there comes back through the
                    // ImageDetailResult handler.
                    new ImageDetailActivity.Args(ViewModel.AttachmentFiles.Value, x.Index, true).ShowActivity(this, x.ImageView, null);
                })
                .AddTo(ViewCleanable);

            // Cleared before rebuilding so a repeated call cannot leave rows from an earlier
            // layout in the list.
            _propertyViews.Clear();
            var propertiesLayout = View.FindById<LinearLayout>(Resource.Id.schedule_edit_properties);
            foreach (var generator in _propertyViewGenerators)
            {
                var item = new OneLineListItem(RequireContext());
                propertiesLayout.AddView(item);
                _propertyViews.Add(generator(item));
            }

            // The IsAllday subscription in SetupView also sets Checked. The guard drops the change
            // event when the switch already matches the model, so that update is not sent back as
            // a user change.
            View.FindById<SwitchCompat>(Resource.Id.schedule_edit_allday_switch).CheckedChange += (sender, e) =>
            {
                if (e.IsChecked == ViewModel.IsAllday?.Value) return;

                ViewModel.ChangeIsAllday(e.IsChecked);
            };

            var title = View.FindById<EditText>(Resource.Id.schedule_edit_title);
            // FocusChange only reports later changes, so the current focus is copied first.
            ViewModel.HasTitleFocused.Value = title.HasFocus;
            title.FocusChange += (sender, e) =>
            {
                ViewModel.HasTitleFocused.Value = e.HasFocus;
            };

            var rangedDate = View.FindById<RangedDate>(Resource.Id.schedule_edit_date);
            rangedDate.HideEndsAtOnSameValue = false;
            // A tap on the control as a whole edits the start date. The four part-specific events
            // each open the picker on their own date or time target.
            rangedDate.ClickAsViewAction(this, () => { ShowDateTimePicker(EditTarget.StartDate); }, ExecutingViewState.KeepCurrent);
            rangedDate.StartsAtDateClick += (_, __) => ShowDateTimePicker(EditTarget.StartDate);
            rangedDate.StartsAtTimeClick += (_, __) => ShowDateTimePicker(EditTarget.StartHours);
            rangedDate.EndsAtDateClick += (_, __) => ShowDateTimePicker(EditTarget.EndDate);
            rangedDate.EndsAtTimeClick += (_, __) => ShowDateTimePicker(EditTarget.EndHours);
        }

        /// <summary>
        /// Does nothing while IsAllday or DateTimes is still null, which covers taps made before
        /// the view model has set them up. Current dates, the all-day flag and the chosen target
        /// are passed to the picker, along with the scroll offset and the date layout id for its
        /// animation.
        /// </summary>
        private void ShowDateTimePicker(EditTarget target)
        {
            if (ViewModel.IsAllday is null) return;
            if (ViewModel.DateTimes is null) return;

            var args = DateTimePickerActivity.Args.CreateDefined(ViewModel.IsAllday.Value, ViewModel.DateTimes.Value.StartsAt, ViewModel.DateTimes.Value.EndsAt, target, false);
            var scrollY = View.FindById<NestedScrollView>(Resource.Id.schedule_edit_content_scroll).ScrollY;
            args.StartActivityWithAnimation(this, Resource.Id.schedule_edit_date_layout, scrollY, 0);
        }

        /// <summary>
        /// CanSave and CanEditAttachmentFile both invalidate the options menu, because
        /// OnCreateOptionsMenu is where the save button's enabled state and the attach item's
        /// visibility are read.
        /// </summary>
        protected override void SetupView(ScheduleEditViewModel viewModel, View view)
        {
            viewModel.CanSave
                .SubscribeWeakWithLogging(_ => { Activity?.InvalidateOptionsMenu(); })
                .AddTo(SetupViewCleanable);

            // A non-null stamp makes the image visible and loads it in the background. A null
            // stamp uses Invisible, not Gone, so the view keeps its layout space.
            viewModel.Stamp
                .SubscribeWeakWithLogging(stamp =>
                {
                    var stampView = View.FindById<ImageView>(Resource.Id.schedule_edit_stamp);

                    async Task LoadStampImageAsync()
                    {
                        stampView.SetImageBitmap(await StampHelper.LoadImageAsync(stamp, StampUsage.ScheduleEditor, null));
                    }

                    if (stamp != null)
                    {
                        stampView.Visibility = ViewStates.Visible;
                        LoadStampImageAsync().Forget();
                        return;
                    }
                    stampView.Visibility = ViewStates.Invisible;
                })
                .AddTo(SetupViewCleanable);

            var rangedDate = View.FindById<RangedDate>(Resource.Id.schedule_edit_date);
            // The date control and its divider are shown or hidden together, based on the Date
            // flag.
            viewModel.AvailableProperties
                .Select(x => x.HasFlag(ScheduleEditProperties.Date).ToViewState())
                .SubscribeWeakWithLogging(x =>
                {
                    View.FindById<View>(Resource.Id.schedule_edit_date_divider).Visibility = rangedDate.Visibility = x;
                })
                .AddTo(SetupViewCleanable);

            viewModel.CanEditAttachmentFile
                .SubscribeWeakWithLogging(_ => { Activity?.InvalidateOptionsMenu(); })
                .AddTo(SetupViewCleanable);

            viewModel.DateTimes
                .SubscribeWeakWithLogging(x =>
                {
                    rangedDate.StartsAt = x.StartsAt;
                    rangedDate.EndsAt = x.EndsAt;
                })
                .AddTo(SetupViewCleanable);

            // The control, the switch and the label text all follow the model. Setting Checked
            // here raises CheckedChange, which the guard in OnViewCreated ignores.
            viewModel.IsAllday
                .SubscribeWeakWithLogging(x =>
                {
                    View.FindById<RangedDate>(Resource.Id.schedule_edit_date).IsAllday = x;
                    View.FindById<SwitchCompat>(Resource.Id.schedule_edit_allday_switch).Checked = x;
                    View.FindById<TextView>(Resource.Id.schedule_edit_allday_text).Text = x
                        ? GetString(Resource.String.schedule_edit_allday_on)
                        : GetString(Resource.String.schedule_edit_allday_off);
                })
                .AddTo(SetupViewCleanable);

            // Binds the rows created in OnViewCreated. If that returned early while detached, the
            // list is empty and no rows are bound.
            foreach (var propertyView in _propertyViews)
            {
                propertyView.Initialize(viewModel, this);
            }

            viewModel.AttachmentFiles
                .SubscribeWeakWithLogging(_ =>
                {
                    _attachmentAdapter?.NotifyDataSetChanged();
                    // After the adapter is notified, the divider copies the attachment list's
                    // current visibility.
                    View.FindById<View>(Resource.Id.schedule_edit_attachments_divider).Visibility = View.FindById<View>(Resource.Id.schedule_edit_attachments).Visibility;
                })
                .AddTo(SetupViewCleanable);

            var title = View.FindById<EditText>(Resource.Id.schedule_edit_title);
            // TitleFocus is posted so it runs after layout, puts the cursor after the existing
            // text and asks for the soft keyboard. ClearFocus hides the keyboard from whichever
            // view is focused and then clears the title's focus. An unknown value throws.
            // NotifyFocusApplied then tells the view model the requested focus has been applied.
            switch (viewModel.FocusOperation)
            {
                case CalendarItemCreationFocusOperation.TitleFocus:
                    title.Post(() =>
                    {
                        if (!this.IsAttached("Fragment がアタッチされていません")) return;

                        title.SetSelection(title.Text?.Length ?? 0);
                        title.RequestFocus();
                        InputMethodManager.FromContext(RequireContext()).ShowSoftInput(title, ShowFlags.Implicit);
                    });
                    break;
                case CalendarItemCreationFocusOperation.ClearFocus:
                    if (!this.IsAttached("Fragment がアタッチされていません")) return;

                    var windowToken = Activity?.CurrentFocus?.WindowToken;
                    if (windowToken != null)
                    {
                        InputMethodManager.FromContext(RequireContext()).HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
                    }
                    title.ClearFocus();
                    break;
                case CalendarItemCreationFocusOperation.Nothing:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            viewModel.NotifyFocusApplied();

            // Releases any sheet still tracked by the SerialDisposable when the setup
            // subscriptions are cleaned up.
            Disposable.Create(() => { _pendingShowScheduleTemplateHistoryBottomSheetDialog.Disposable = null; })
                .AddTo(SetupViewCleanable);

            var templateHistoryButton = View.FindById<View>(Resource.Id.schedule_edit_template_history);
            templateHistoryButton.Visibility = viewModel.ShowTemplateHistory.ToViewState();
            // The arrow turns 180 degrees from its current angle, and the result handler turns it
            // back to 0. Items load off the UI thread, and the code returns to the main thread
            // before the sheet is built. The first argument is true when no stamp is set.
            templateHistoryButton.ClickAsViewAction(this, async () =>
                {
                    this.HideKeyboard();
                    var arrow = View.FindById<View>(Resource.Id.schedule_edit_template_history_arrow);
                    ViewCompat.Animate(arrow).SetDuration(200).Rotation(arrow.Rotation + 180f).Start();

                    var (templateItems, historyItems) = await ViewModel.GetTemplateAndHistoryItemsAsync();
                    await UIDispatcher.OnMainThread();

                    await ScheduleTemplateHistoryBottomSheetDialog.Create(
                            ViewModel.Stamp.Value is null,
                            templateItems.Select(x => new ScheduleTemplateHistoryBottomSheetDialog.TemplateItem(x)).ToArray(),
                            historyItems.Select(x => new ScheduleTemplateHistoryBottomSheetDialog.HistoryItem(x)).ToArray())
                        .ShowOnRunningAsync(this, _pendingShowScheduleTemplateHistoryBottomSheetDialog);
                }, ExecutingViewState.KeepCurrent)
                .AddTo(SetupViewCleanable);

            // When detail is already shown, the filter is hidden and scrolling is enabled.
            // Otherwise the filter stays over the area below the Label row until the user asks for
            // detail, and it is set up each time its CurrentRect emits.
            var showDetailFilter = View.FindById<LayoutNotificationFrameLayout>(Resource.Id.schedule_edit_show_detail_filter);
            if (viewModel.ShowDetail.Value)
            {
                ApplyShowDetail(true);
            }
            else
            {
                ApplyShowDetail(false);
                showDetailFilter.CurrentRect
                    .SubscribeWeakWithLogging(_ =>
                    {
                        // Without a Label row there is nothing to place the filter under, so it is
                        // removed from the layout.
                        var labelView = _propertyViews.OfType<PropertyView.Label>().FirstOrDefault();
                        if (labelView is null)
                        {
                            showDetailFilter.Visibility = ViewStates.Gone;
                            return;
                        }

                        var layoutParams = (FrameLayout.LayoutParams)showDetailFilter.LayoutParameters;
                        // A top margin of 0 means it has not been set yet. Setting it to the Label
                        // row's height leaves that row usable, and the layout request is posted so
                        // it runs after the current pass.
                        if (layoutParams.TopMargin == 0)
                        {
                            layoutParams.TopMargin = labelView.View.Height;
                            showDetailFilter.Post(() => { showDetailFilter.RequestLayout(); });
                        }

                        foreach (var child in showDetailFilter.EnumerateChildren())
                        {
                            child.Visibility = ViewStates.Visible;
                        }

                        View.FindById<View>(Resource.Id.schedule_edit_show_detail).ClickAsViewAction(this, () =>
                        {
                            this.HideKeyboard();
                            ViewModel.ShowDetail.Value = true;
                        }, ExecutingViewState.KeepCurrent);

                        // FirstAsync waits for the first true value of ShowDetail, whether it
                        // comes from the button or from the image-selection handler, and applies
                        // the detail layout once.
                        ViewModel.ShowDetail
                            .FirstAsync(x => x)
                            .SubscribeWeakWithLogging(__ => { ApplyShowDetail(true); })
                            .AddTo(SetupViewCleanable);
                    })
                    .AddTo(SetupViewCleanable);
            }

            // Two-way bindings keep the three text fields and the view model in sync in both
            // directions.
            View.FindById<EditText>(Resource.Id.schedule_edit_title).BindTwoWay(viewModel.Title).AddTo(SetupViewCleanable);
            View.FindById<EditText>(Resource.Id.schedule_edit_location).BindTwoWay(viewModel.Location).AddTo(SetupViewCleanable);
            View.FindById<EditText>(Resource.Id.schedule_edit_comment).BindTwoWay(viewModel.Comment).AddTo(SetupViewCleanable);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.schedule_edit, menu);
            IMenuHelper.SetActionViewItemSelected(menu, this);

            // The save item uses an action view whose Button1 is the real button. It stays
            // disabled while CanSave is null, meaning the view model has not finished loading.
            var saveButton = menu.FindItem(Resource.Id.schedule_edit_save)?.ActionView?.FindViewById(Android.Resource.Id.Button1);
            if (saveButton != null)
            {
                saveButton.Enabled = ViewModel.CanSave?.Value ?? false;
            }

            var attachItem = menu.FindItem(Resource.Id.schedule_edit_attach);
            attachItem?.SetVisible(ViewModel.CanEditAttachmentFile.Value);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Unchanged data closes at once as cancelled. Changed data shows the confirmation instead;
        /// isNew, the negation of IsEdit, picks the discard or change wording, and accepting it
        /// closes through the ConfirmCloseDialog handler.
        /// </summary>
        public async Task CloseWithDataCheckAsync()
        {
            if (ViewModel.IsDirty)
            {
                await ConfirmCloseDialog.Create(!ViewModel.IsEdit).ShowAsync(this);
                return;
            }

            CloseCore(true, null);
        }

        /// <summary>
        /// The start date is read before the switch. The ScheduleEditActivity path reads date.Value
        /// on save, so DateTimes must be set by then, while the creation path passes the nullable
        /// date as it is. In both branches isCanceled picks Canceled with a cancel result or Ok
        /// with the date and message, and then the activity finishes.
        /// </summary>
        private void CloseCore(bool isCanceled, string message)
        {
            this.HideKeyboard();

            var date = ViewModel.DateTimes?.Value.StartsAt.Date;

            switch (TypedArguments.ParentType)
            {
                case ParentType.ScheduleEditActivity:
                    if (isCanceled)
                    {
                        Activity?.SetResult(Android.App.Result.Canceled, ScheduleEditResult.Cancel().ToIntent());
                    }
                    else
                    {
                        Activity?.SetResult(Android.App.Result.Ok, ScheduleEditResult.Save(date.Value, message).ToIntent());
                    }
                    Activity?.Finish();
                    break;
                case ParentType.CalendarItemCreationActivity:
                    if (isCanceled)
                    {
                        Activity?.SetResult(Android.App.Result.Canceled, CalendarItemCreationResult.Cancel().ToIntent());
                    }
                    else
                    {
                        Activity?.SetResult(Android.App.Result.Ok, CalendarItemCreationResult.Save(date, message).ToIntent());
                    }
                    Activity?.Finish();
                    break;
            }
        }

        /// <summary>
        /// Returns when detached. With showDetail false, the filter is shown, scrolling is locked,
        /// the title's IME action becomes Done, and location and comment cannot be edited.
        /// RestartInput makes the keyboard pick up the new IME action right away.
        /// </summary>
        private void ApplyShowDetail(bool showDetail)
        {
            if (!this.IsAttached("Fragment がアタッチされていません")) return;

            View.FindById<LayoutNotificationFrameLayout>(Resource.Id.schedule_edit_show_detail_filter).Visibility = (!showDetail).ToViewState();
            View.FindById<LockableNestedScrollView>(Resource.Id.schedule_edit_content_scroll).ScrollingEnabled = showDetail;

            var title = View.FindById<EditText>(Resource.Id.schedule_edit_title);
            var location = View.FindById<EditText>(Resource.Id.schedule_edit_location);
            var comment = View.FindById<EditText>(Resource.Id.schedule_edit_comment);

            title.ImeOptions = showDetail ? ImeAction.Next : ImeAction.Done;
            location.FocusableInTouchMode = location.Focusable = location.Enabled = showDetail;
            comment.FocusableInTouchMode = comment.Focusable = comment.Enabled = showDetail;

            InputMethodManager.FromContext(RequireContext()).RestartInput(title);
        }

        /// <summary>
        /// Base for one property row. Subclasses supply the flag that controls visibility, an
        /// observable of display values and a click action. Initialize puts all bindings into one
        /// composite stored in a SerialDisposable, so calling it again replaces the previous
        /// bindings, and Dispose ends them.
        /// </summary>
        private abstract class PropertyView
            : IDisposable
        {
            protected abstract ScheduleEditProperties TargetProperty { get; }
            
            public OneLineListItem View { get; }

            private readonly SerialDisposable _listener = new SerialDisposable();

            protected PropertyView(OneLineListItem view)
            {
                View = view;
            }

            protected abstract IObservable<ViewProperty> GetProperty(ScheduleEditViewModel viewModel);

            protected abstract Task OnViewClickAsync(ScheduleEditViewModel viewModel, GarvivikFragmentBase fragment);

            public void Initialize(ScheduleEditViewModel viewModel, ScheduleEditFragment fragment)
            {
                var disposable = new CompositeDisposable();

                // The row is hidden whenever the available properties lack this subclass's flag.
                viewModel.AvailableProperties
                    .SubscribeWeakWithLogging(availableProperties => View.Visibility = availableProperties.HasFlag(TargetProperty).ToViewState())
                    .AddTo(disposable);

                // Content is applied only while the property is available. CombineLatest emits
                // nothing until both sources have produced a value.
                GetProperty(viewModel).CombineLatest(viewModel.AvailableProperties, (property, availableProperties) => (property, availableProperties))
                    .Where(x => x.availableProperties.HasFlag(TargetProperty))
                    .Select(x => x.property)
                    .SubscribeWeakWithLogging(x => x.ApplyTo(View))
                    .AddTo(disposable);

                // Clicks run the subclass's async action through the fragment's view-action helper
                // with ExecutingViewState.KeepCurrent.
                View.ClickAsViewAction(fragment, () => OnViewClickAsync(viewModel, fragment), ExecutingViewState.KeepCurrent)
                    .AddTo(disposable);

                _listener.Disposable = disposable;
            }

            public void Dispose()
            {
                _listener.Dispose();
            }

            /// <summary>
            /// A snapshot of how one row should look: icon, text, an optional color swatch and
            /// whether the value is unset.
            /// </summary>
            protected class ViewProperty
            {
                [DrawableRes]
                private int Icon { get; }

                private string Description { get; }

                private Android.Graphics.Color? Color { get; }

                private bool IsEmpty { get; }

                public ViewProperty([DrawableRes] int icon, string description, Android.Graphics.Color? color = null, bool isEmpty = false)
                {
                    Icon = icon;
                    Description = description;
                    Color = color;
                    IsEmpty = isEmpty;
                }

                /// <summary>
                /// Unset values draw the text in the dust color and set values in black. With a
                /// color, a spacer drawable before the title is tinted with it to form the swatch.
                /// </summary>
                public void ApplyTo(OneLineListItem view)
                {
                    view.IconTintList = KnownColors.LightBlack.ToColorStateList();
                    view.SetIconResource(Icon);
                    view.SetTitleColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(view.Context,
                        IsEmpty
                            ? Resource.Color.dust
                            : Resource.Color.black)));
                    view.Title = Description;

                    if (Color != null)
                    {
                        view.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(Resource.Drawable.spacer_3dp, 0, 0, 0);
                        view.TitleCompoundDrawableTintList = Android.Content.Res.ColorStateList.ValueOf(Color.Value);
                    }
                }
            }

            public class Label
                : PropertyView
            {
                protected override ScheduleEditProperties TargetProperty => ScheduleEditProperties.Label;

                public Label(OneLineListItem view)
                    : base(view)
                {
                }

                /// <summary>
                /// A null label still yields a row with empty text and the unset styling, instead
                /// of being filtered out.
                /// </summary>
                protected override IObservable<ViewProperty> GetProperty(ScheduleEditViewModel viewModel)
                {
                    return viewModel.Label.Select(label =>
                    {
                        return new ViewProperty(
                            icon: Resource.Drawable.ic_dropdown_tag,
                            description: label?.Name ?? string.Empty,
                            color: label?.Color.ToAndroidColor(),
                            isEmpty: label is null
                        );
                    });
                }

                /// <summary>
                /// Stops after showing the message when CanChangeLabel fails. Otherwise it loads
                /// the label choices and opens the selection dialog, whose result is handled in the
                /// fragment constructor.
                /// </summary>
                protected override async Task OnViewClickAsync(ScheduleEditViewModel viewModel, GarvivikFragmentBase fragment)
                {
                    var permissionResult = viewModel.CanChangeLabel().DisplayMessageIfNeeded(fragment);
                    if (!permissionResult.IsSucceeded) return;

                    var selections = await viewModel.GetCalendarLabelSelectionsAsync();

                    await CalendarLabelSelectionDialog.Create(selections).ShowAsync(fragment);
                }
            }

            public class Calendar
                : PropertyView
            {
                protected override ScheduleEditProperties TargetProperty => ScheduleEditProperties.Calendar;

                public Calendar(OneLineListItem view)
                    : base(view)
                {
                }

                protected override IObservable<ViewProperty> GetProperty(ScheduleEditViewModel viewModel)
                {
                    // Null calendars are filtered out, so the row keeps showing the last non-null
                    // calendar.
                    return viewModel.Calendar
                        .WhereNotNull()
                        .Select(calendar => new ViewProperty(
                            icon: Resource.Drawable.ic_12h_calendar,
                            description: calendar.Name,
                            color: calendar.Color.ToAndroidColor()
                        ));
                }

                /// <summary>
                /// When editing, the dialog gets the external calendar type, which is null unless
                /// the calendar is an IWritableExternalCalendar, along with the calendar id. New
                /// items open the dialog with all targets and the calendar's own type. Both paths
                /// throw when no id can be resolved.
                /// </summary>
                protected override async Task OnViewClickAsync(ScheduleEditViewModel viewModel, GarvivikFragmentBase fragment)
                {
                    var permissionResult = viewModel.CanChangeCalendar().DisplayMessageIfNeeded(fragment);
                    if (!permissionResult.IsSucceeded) return;

                    var calendar = viewModel.Calendar?.Value;
                    if (calendar is null) return;

                    if (viewModel.IsEdit)
                    {
                        var externalCalendarType = (calendar as IWritableExternalCalendar)?.ExternalCalendarType;
                        var calendarId = calendar.GetCalendarIdOrNull();
                        if (calendarId is null) throw new InvalidOperationException("未知のカレンダーが指定されました。");
                        await CalendarSelectionDialog.Create(externalCalendarType, calendarId.Value).ShowAsync(fragment);
                    }
                    else
                    {
                        const CalendarSelectionDialog.CalendarSelectionTargets selectionTarget = CalendarSelectionDialog.CalendarSelectionTargets.All;
                        CalendarType apparentCalendarType = calendar.CalendarType;
                        var calendarId = calendar.GetCalendarIdOrNull();
                        if (calendarId is null) throw new InvalidOperationException("未知のカレンダーが指定されました。");
                        await CalendarSelectionDialog.Create(selectionTarget, apparentCalendarType, calendarId.Value).ShowAsync(fragment);
                    }
                }
            }

            public class Reminder
                : PropertyView
            {
                protected override ScheduleEditProperties TargetProperty => ScheduleEditProperties.Reminder;

                public Reminder(OneLineListItem view)
                    : base(view)
                {
                }

                protected override IObservable<ViewProperty> GetProperty(ScheduleEditViewModel viewModel)
                {
                    // IsAllday is combined in because the reminder text depends on it, so the row
                    // is rebuilt when either changes. An empty reminder list shows the not-set
                    // string with the unset styling.
                    return viewModel.Reminders.CombineLatest(viewModel.IsAllday, (reminders, isAllday) =>
                    {
                        if (!reminders.Any())
                        {
                            return new ViewProperty(
                                icon: Resource.Drawable.ic_alarm_2,
                                description: Application.Context.GetString(Resource.String.schedule_edit_reminder_not_set),
                                isEmpty: true
                            );
                        }
                        return new ViewProperty(
                            icon: Resource.Drawable.ic_alarm_2,
                            description: reminders.ToScheduleDetailString(isAllday)
                        );
                    });
                }

                /// <summary>
                /// All-day schedules and timed schedules use different picker activities. Both
                /// start from the current reminders, and their results come back through the two
                /// reminder handlers.
                /// </summary>
                protected override Task OnViewClickAsync(ScheduleEditViewModel viewModel, GarvivikFragmentBase fragment)
                {
                    if (viewModel.IsAllday.Value)
                    {
                        fragment.StartActivityForResult<AlldayReminderSingleSelectionActivity>(new AlldayReminderSingleSelectionActivity.Args
                        {
                            ReminderSelections = viewModel.Reminders.Value,
                        });
                    }
                    else
                    {
                        fragment.StartActivityForResult<ScheduleReminderSingleSelectionActivity>(new ScheduleReminderSingleSelectionActivity.Args
                        {
                            ReminderSelections = viewModel.Reminders.Value,
                        });
                    }

                    return Task.CompletedTask;
                }
            }
            
            public class Routine
                : PropertyView
            {
                protected override ScheduleEditProperties TargetProperty => ScheduleEditProperties.Routine;

                public Routine(OneLineListItem view)
                    : base(view)
                {
                }

                protected override IObservable<ViewProperty> GetProperty(ScheduleEditViewModel viewModel)
                {
                    return viewModel.Routine.Select(routine =>
                    {
                        // A null routine and a disabled one are both shown as not set.
                        if (routine?.IsEnabled != true)
                        {
                            return new ViewProperty(
                                icon: Resource.Drawable.ic_routine,
                                description: Application.Context.GetString(Resource.String.schedule_edit_routine_not_set),
                                isEmpty: true
                            );
                        }
                        return new ViewProperty(
                            icon: Resource.Drawable.ic_routine,
                            description: routine.ToDetailString()
                        );
                    });
                }

                /// <summary>
                /// After the permission check, the editor opens with the start day as its date and
                /// the end day as minimumSelectionDate.
                /// </summary>
                protected override Task OnViewClickAsync(ScheduleEditViewModel viewModel, GarvivikFragmentBase fragment)
                {
                    var permissionResult = viewModel.CanChangeRoutine().DisplayMessageIfNeeded(fragment);
                    if (!permissionResult.IsSucceeded) return Task.CompletedTask;

                    fragment.StartActivityForResult<RoutineEditActivity>(RoutineEditActivity.Args.Create(
                        date: viewModel.DateTimes.Value.StartsAt.Date,
                        parameters: viewModel.Routine.Value,
                        minimumSelectionDate: viewModel.DateTimes.Value.EndsAt.Date
                    ));

                    return Task.CompletedTask;
                }
            }
        }

        /// <summary>
        /// 画面へ渡される情報です。
        /// </summary>
        [MessagePackObject]
        public class Args
            : FragmentArgs<ScheduleEditFragment>
        {
            /// <summary>
            /// MessagePack stores these properties by the integer keys 0 and 1, so changing a key
            /// breaks reading args serialized under the old key.
            /// </summary>
            [Key(0)]
            public ScheduleEditViewModel.IEditorParameters Data { get; set; }

            [Key(1)]
            public ParentType ParentType { get; set; }

            /// <summary>
            /// The error-level Obsolete attribute stops code from calling this constructor, which
            /// remains only for the serializer; callers use Create.
            /// </summary>
            [Obsolete("シリアライザー専用です。", true)]
            [UsedImplicitly]
            public Args()
            {
            }

            public static Args Create(ScheduleEditViewModel.IEditorParameters data, ParentType parentType)
                => new Args(data, parentType);

            private Args(ScheduleEditViewModel.IEditorParameters data, ParentType parentType)
            {
                Data = data;
                ParentType = parentType;
            }
        }

        /// <summary>
        /// Decides which result type CloseCore builds for the host activity.
        /// </summary>
        public enum ParentType
        {
            ScheduleEditActivity,
            CalendarItemCreationActivity,
        }

        /// <summary>
        /// 予定保存時の方法選択ダイアログです。
        /// </summary>
        public class SelectionSaveDialog
            : SingleChoiceItemsDialog<IReadOnlyList<RoutineApplicableScope>>
        {
            /// <summary>
            /// Each scope maps to its own label string, and an unknown scope throws. The candidates
            /// are stored as the dialog parameter so the result handler can index them by
            /// SelectedIndex. There is no positive button: picking an item is the answer, and the
            /// negative button cancels.
            /// </summary>
            public static SelectionSaveDialog Create(IReadOnlyList<RoutineApplicableScope> candidates)
            {
                var itemStrings = candidates.Select(x => x switch
                {
                    RoutineApplicableScope.Only => Application.Context.GetString(Resource.String.save_select_scope_title_current_away),
                    RoutineApplicableScope.After => Application.Context.GetString(Resource.String.save_select_scope_title_current_and_after),
                    RoutineApplicableScope.All => Application.Context.GetString(Resource.String.save_select_scope_title_all),
                    _ => throw new ArgumentOutOfRangeException(nameof(x), x, null),
                })
                    .ToArray();

                return Create<SelectionSaveDialog, Result>(
                    parameter: candidates.ToArray(),
                    title: Application.Context.GetString(Resource.String.select_save_method),
                    cancelable: true,
                    positiveButtonTitle: null,
                    negativeButtonTitle: Application.Context.GetString(Resource.String.cancel),
                    items: itemStrings
                );
            }

            public class Result
                : AnonymousResult
            {
            }
        }

        public class ConfirmCloseDialog
            : OkCancelDialog
        {
            /// <summary>
            /// isNew chooses between the discard and change message and button texts. The title is
            /// left empty.
            /// </summary>
            public static ConfirmCloseDialog Create(bool isNew)
            {
                return Create<ConfirmCloseDialog, Result>(
                    title: string.Empty,
                    message: Application.Context.GetString(isNew
                        ? Resource.String.discard_schedule_edit_message
                        : Resource.String.change_schedule_edit_message),
                    positiveButtonTitle: Application.Context.GetString(isNew
                        ? Resource.String.discard
                        : Resource.String.change)
                );
            }

            public class Result
                : AnonymousResult
            {
            }
        }
    }
}
