/*
 * Shows one calendar appointment and routes the user's actions on it. The Args pick which kind of
 * appointment to load, and InitializeViewModel starts that load in the background. OnViewCreated
 * builds the attachment list and one row per property type. SetupView then fills those views from
 * the view model each time it runs. Menu items call the view model's commands, and the result
 * handlers registered in the constructor finish the flows that go through dialogs or other
 * screens: delete, edit, attach and image removal. SetupView reads _propertyViews with
 * TryGetValue, so any row OnViewCreated has not yet created is skipped rather than failing.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using static Garvivik.Client.Droid.ViewModels.ScheduleEditViewModel;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Color = Android.Graphics.Color;
using Debug = System.Diagnostics.Debug;
using Item = Garvivik.Client.Droid.Views.DescriptableSingleChoiceItemsDialog.Item;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// スケジュールの詳細画面。
    /// </summary>
    [Activity(Label = "@string/view_calendar_schedule_detail", ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class ScheduleDetailActivity : ViewModelActivityBase<ScheduleDetailActivity.Args, ScheduleDetailViewModel>
    {
        /// <summary>
        /// Each view property calls FindViewById on every read, so the view is looked up again in
        /// the layout named by LayoutResource each time; nothing is cached.
        /// </summary>
        private RecyclerView                                                    AttachmentsRecyclerView => FindViewById<RecyclerView>(Resource.Id.activityScheduleDetailAttachmentsRecyclerView);
        private LinearLayout                                                    PropertyViewsLayout     => FindViewById<LinearLayout>(Resource.Id.activityScheduleDetailPropertyViewsLayout);
        private TextView                                                        TitleText               => FindViewById<TextView>(Resource.Id.activityScheduleDetailTitleText);
        private ImageView                                                       StampImage              => FindViewById<ImageView>(Resource.Id.activityScheduleDetailStampImage);
        private RangedDate                                                      DateView                => FindViewById<RangedDate>(Resource.Id.activityScheduleDetailDateView);
        private TextView                                                        LocationText            => FindViewById<TextView>(Resource.Id.activityScheduleDetailLocationText);
        private View                                                            LocationAreaView        => FindViewById<View>(Resource.Id.activityScheduleDetailLocationAreaView);
        private TextView                                                        CommentText             => FindViewById<TextView>(Resource.Id.activityScheduleDetailCommentText);
        private View                                                            CommentAreaView         => FindViewById<View>(Resource.Id.activityScheduleDetailCommentAreaView);
        private View                                                            LocationCommentDivider  => FindViewById<View>(Resource.Id.activityScheduleDetailLocationCommentDivider);
        private View                                                            AttachmentsDivider      => FindViewById<View>(Resource.Id.activityScheduleDetailAttachmentsDivider);
        /// <summary>
        /// Assigned in OnViewCreated. While it is null, the image selection callback in the
        /// constructor returns without attaching anything.
        /// </summary>
        private DetailViewAttachmentAdapter<ScheduleDetailViewModel>?           _attachmentAdapter;
        /// <summary>
        /// Set inside the dispatched action in SetupView and never cleared here. Because a non-null
        /// value blocks SetupView from creating another one, the hint balloon appears at most once
        /// per activity instance.
        /// </summary>
        private PopupWindow?                                                    _hintBalloonPopup;

        /// <summary>
        /// Fixed row order shared by OnViewCreated, which creates the rows, and SetupView, which
        /// fills them.
        /// </summary>
        private static readonly IReadOnlyList<PropertyViewType> _propertyViewTypes = new[]
        {
            PropertyViewType.Label, PropertyViewType.Calendar, PropertyViewType.Reminder, PropertyViewType.Routine,
        };
        /// <summary>
        /// Maps each property type to the row created for it in OnViewCreated.
        /// </summary>
        private readonly Dictionary<PropertyViewType, OneLineListItem>          _propertyViews = new();

        protected override       bool                                           RequireApplicationStarted => true;
        protected override       int                                            LayoutResource            => Resource.Layout.activity_schedule_detail;
        /// <summary>
        /// When Arguments is null, the comparison with true is false, so a screen without arguments
        /// gets the back button.
        /// </summary>
        protected override       ToolbarType                                    ToolbarType               => Arguments?.IsModal == true ? ToolbarType.Close : ToolbarType.Back;
        protected override       ScheduleDetailViewModel                        CreateViewModel(IViewStateLifecycle lifecycle) => new(this);

        /// <summary>
        /// Every handler is registered here, before any result or menu event can arrive. The
        /// handlers run later, so each one checks that ViewModel.Commands exists before using it.
        /// </summary>
        public ScheduleDetailActivity()
        {
            // this インスタンスを参照しないよう、弱参照。
            OnDestroyAsObservable.SubscribeWeakWithLogging(_ =>
                                                           {
                                                               // Dismissing the popup on destroy keeps its window
                                                               // from outliving the activity it was shown over.
                                                               _hintBalloonPopup?.Dismiss();
                                                           }).AddTo(LifetimeCleanable);

            PlatformGarvivikApplication.Current.MapApplication.RegisterCustomTabsResultAction(this);
            // Receives the files picked in the image selection dialog. They are attached through
            // the Attach command, the view model is reloaded, and the helper then shows the result
            // to the user.
            ImageSelectionDialog.RegisterResultAction(this, async files =>
                                                            {
                                                                // EventFinished なら処理しない。
                                                                if (_attachmentAdapter is null) return;

                                                                // Commands is null until the view model is prepared,
                                                                // and in that case the picked files are dropped.
                                                                var attach = ViewModel.Commands?.Attach;
                                                                if (attach is null) return;

                                                                await attach.ExecuteAsync(files);
                                                                // Reload before notifying so the adapter already
                                                                // holds the new files when the helper scrolls to
                                                                // them.
                                                                await ViewModel.ReloadAsync();
                                                                // The helper touches views, so it must run on the
                                                                // main thread after the awaited calls.
                                                                await UIDispatcher.OnMainThread();
                                                                // The first lambda decides whether to scroll. With
                                                                // the list top at 2000, a scroll view 1200 high and
                                                                // ScrollY at 500, 2000 - 1200 = 800 > 500, so the
                                                                // list lies below the visible area and the second
                                                                // lambda scrolls to its bottom. With ScrollY at 900,
                                                                // 800 > 900 is false and no scroll happens.
                                                                AttachmentFileHelper.NotifyAfterAttached(this,
                                                                                                         FindViewById<NestedScrollView>(Resource.Id.activityScheduleDetailScrollView),
                                                                                                         _attachmentAdapter,
                                                                                                         scroll => AttachmentsRecyclerView.Top - scroll.Height > scroll.ScrollY,
                                                                                                         scroll => scroll.SmoothScrollTo(0, AttachmentsRecyclerView.Bottom));
                                                            });
            // Handles the confirmation shown for appointments that need no scope choice, as chosen
            // by the delete menu action.
            RegisterOnViewResult<DirectDeleteDialog.Result>(async x =>
                                                            {
                                                                // A cancelled dialog leaves the appointment and the
                                                                // screen unchanged.
                                                                if (x.IsCanceled) return;
                                                                if (ViewModel.Commands == null) return;

                                                                // Without a repeat rule there is nothing to choose,
                                                                // so only this single occurrence is deleted.
                                                                await ViewModel.Commands.Delete.ExecuteAsync(RoutineApplicableScope.Only);
                                                                // The delete may finish on a background thread, so
                                                                // execution returns to the main thread before Finish
                                                                // is called.
                                                                await UIDispatcher.OnMainThread();
                                                                // The appointment no longer exists, so the screen
                                                                // closes instead of showing stale data.
                                                                Finish();
                                                            });
            // Handles the scope choice shown for repeating appointments.
            RegisterOnViewResult<SelectionDeleteDialog.Result>(async x =>
                                                               {
                                                                   if (x.IsCanceled) return;
                                                                   if (ViewModel.Commands == null) return;

                                                                   // The dialog is created with candidates.ToArray() as
                                                                   // its parameter and builds its items from the same
                                                                   // list in the same order, so SelectedIndex picks the
                                                                   // scope the user saw at that position.
                                                                   var scope = x.Parameter[x.SelectedIndex];

                                                                   // The chosen scope decides how many occurrences the
                                                                   // Delete command removes, from Only up to All.
                                                                   await ViewModel.Commands.Delete.ExecuteAsync(scope);
                                                                   await UIDispatcher.OnMainThread();
                                                                   Finish();
                                                               });
            // Receives the image viewer's result. The viewer is opened with canEdit set to true
            // from the attachment list in OnViewCreated.
            RegisterOnViewResult<ImageDetailResult>(async result =>
                                                    {
                                                        // Only a delete result that names a stored
                                                        // attachment id can be removed; other results from
                                                        // the image viewer are ignored.
                                                        if (!result.IsDelete || !result.DeleteTargetFile.AttachmentFileId.HasValue || ViewModel.Commands == null) return;

                                                        // Deletes by the stored attachment id that the check
                                                        // above proved to have a value.
                                                        await ViewModel.Commands.DeleteAttachmentAsync(result.DeleteTargetFile.AttachmentFileId.Value);
                                                        // Reloading refreshes AttachmentFiles, which the
                                                        // adapter reads, so the removed image disappears
                                                        // from the list.
                                                        await ViewModel.ReloadAsync();
                                                    });
            // Result of the appeal dialog that the attach menu shows in place of the image picker.
            RegisterOnViewResult<AccountImageAppealDialog.Result>(result =>
                                                                  {
                                                                      if (result.IsCanceled) return;

                                                                      // Starts account creation as a plain activity, so no
                                                                      // result comes back to this screen.
                                                                      StartActivity(new AccountCreationActivity.Args().ToIntent(this));
                                                                  });
            // Result of the editor started from the edit menu with request code 0.
            RegisterOnViewResult<ScheduleEditResult>(x =>
                                                     {
                                                         if (x.IsCanceled) return;

                                                         // Passes the edit result back to the caller so it
                                                         // can refresh, and closes this screen since its data
                                                         // is now outdated.
                                                         SetResult(Result.Ok, x.ToIntent());
                                                         Finish();
                                                     });

            // The appeal check uses the application's current user context each time the menu is
            // tapped, so the choice follows the account state at that moment.
            RegisterMenuAction(Resource.Id.menuScheduleDetailAttach, async _ =>
                                                                     {
                                                                         if (ViewModel.Commands == null) return;

                                                                         // Users who need the account appeal see it instead
                                                                         // of the image picker; accepting it opens account
                                                                         // creation.
                                                                         if (AccountImageAppealDialog.NeedsAppealFor(GarvivikApplication.Current.UserContext))
                                                                             await AccountImageAppealDialog.Create().ShowAsync(this);
                                                                         else
                                                                             await ImageSelectionDialog.Create().ShowAsync(this);
                                                                     });
            // Shows the editor, or explains why editing is refused.
            RegisterMenuAction(Resource.Id.menuScheduleDetailEdit, _ =>
                                                                   {
                                                                       if (ViewModel.Commands == null) return;

                                                                       // Opening the editor counts as having seen the
                                                                       // tutorial, so the hint is closed and not shown
                                                                       // again.
                                                                       _hintBalloonPopup?.Dismiss();
                                                                       ViewModel.UpdateTutorialShown();

                                                                       // When editing is not allowed the user gets the
                                                                       // command's error message instead of the editor.
                                                                       if (ViewModel.Commands.Edit.CanExecute() is false)
                                                                           GarvivikApplication.Current.GarvivikNotification.PushCritical(GetString(ViewModel.Commands.Edit.ErrorStringId));
                                                                       else
                                                                           StartActivityForResult(ScheduleEditActivity.Args.Create(ViewModel.Commands.Edit.GetEditorParameters()).ToIntent(this), 0);
                                                                   });
            // Share performs its own check that Commands is ready.
            RegisterMenuAction(Resource.Id.menuScheduleDetailShare, _ => Share());
            // Copy opens the creation screen prefilled with this appointment's data instead of
            // editing it.
            RegisterMenuAction(Resource.Id.menuScheduleDetailCopy, _ =>
                                                                   {
                                                                       var copyCommand = ViewModel.Commands?.Copy;
                                                                       if (copyCommand is null) return;

                                                                       // The editor parameters carry both the outcome and
                                                                       // the data to copy.
                                                                       var editorParameters = copyCommand.GetEditorParameters();
                                                                       editorParameters.DisplayMessageIfNeeded(this);
                                                                       // DisplayMessageIfNeeded has already told the user
                                                                       // why copying failed; stop here so no creation
                                                                       // screen opens.
                                                                       if (!editorParameters.IsSucceeded) return;

                                                                       // Data is asserted non-null because IsSucceeded was
                                                                       // checked above. HasStamp tells the creation screen
                                                                       // whether the source has a stamp.
                                                                       var copyArgs = new CalendarItemCreationViewModel.CreationArgs.ScheduleCopy(editorParameters.Data!, copyCommand.HasStamp);

                                                                       // Opens the creation screen with the copy arguments,
                                                                       // using StartActivityForResult.
                                                                       StartActivityForResult<CalendarItemCreationActivity>(new CalendarItemCreationActivity.Args(copyArgs));
                                                                   });
            // Chooses between the two delete dialogs, whose results are handled by the handlers
            // registered earlier in this constructor.
            RegisterMenuAction(Resource.Id.menuScheduleDetailDelete, async _ =>
                                                                     {
                                                                         // Null when commands are not ready; then the menu
                                                                         // does nothing.
                                                                         var options = ViewModel.Commands?.Delete.GetOptions();
                                                                         if (options == null) return;

                                                                         // Repeating appointments ask which occurrences to
                                                                         // delete; others only confirm.
                                                                         if (options.RequireScopeSelection)
                                                                             await SelectionDeleteDialog.Create(BaseContext, options.ScopeCandidates, ViewModel.StartsAt.Date).ShowAsync(this);
                                                                         else
                                                                             await DirectDeleteDialog.Create(BaseContext).ShowAsync(this);
                                                                     });
        }

        /// <summary>
        /// Runs with the parsed Args; a missing argument throws and ends the screen's setup.
        /// </summary>
        protected override void InitializeViewModel(ScheduleDetailViewModel viewModel, Args args)
        {
            // Every Create overload fills Data, which the view model needs to load the
            // appointment.
            if (args is null)
                throw new InvalidOperationException("引数無しでこの画面を立ち上げるのは許さない。");

            // The tracked event records only the flag that the argument data reports for its
            // calendar.
            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new ScheduleDetail(args.Data.GetIsGarvivikCalendar()));
            // Loading runs in the background; SetupView runs again with the loaded values.
            ViewModel.InitializeAsync(args.Data).Forget();
        }

        protected override void OnViewCreated()
        {
            // The null-forgiving operator only silences the nullable warning; the lookup itself is
            // not checked here.
            var attachmentsRecyclerView = AttachmentsRecyclerView!;
            // The selector lets the adapter read AttachmentFiles from the view model itself, so a
            // reload changes what it lists.
            _attachmentAdapter = new DetailViewAttachmentAdapter<ScheduleDetailViewModel>(ViewLifecycleOwner, ViewModel, x => x.AttachmentFiles);
            _attachmentAdapter.SetupWithRecyclerView(attachmentsRecyclerView);

            // Cleared so that a repeated view creation does not keep rows bound to an old layout.
            _propertyViews.Clear();
            var propertyViewsLayout = PropertyViewsLayout!;
            foreach (var type in _propertyViewTypes)
            {
                // Rows only display values, so they are not clickable.
                var view = new OneLineListItem(this) { Clickable = false };
                propertyViewsLayout.AddView(view);
                // Rows are added in _propertyViewTypes order, which fixes the order on screen:
                // label, calendar, reminder, repeat rule.
                _propertyViews[type] = view;
            }

            // Tapping an attachment opens the image viewer over the whole list, starting at the
            // tapped index, and uses the tapped image view for the transition.
            _attachmentAdapter.AttachmentFileSelected
                              .SubscribeAsViewAction(this, item =>
                                                           {
                                                               new ImageDetailActivity.Args(ViewModel.AttachmentFiles, item.Index, canEdit: true).ShowActivity(this, item.ImageView);
                                                           })
                              .AddTo(LifetimeCleanable);
            // The tap handler runs asynchronously because opening the map is awaited.
            LocationAreaView.ClickAsViewAction(this, async () =>
                                                     {
                                                         // The area is also made non-clickable when a map
                                                         // cannot be opened; this check guards the Location!
                                                         // access below.
                                                         if (ViewModel.CanOpenMap is false) return;

                                                         // The map is opened by the address text, so the
                                                         // place string itself is what gets searched.
                                                         await PlatformGarvivikApplication.Current.MapApplication.OpenByAddressAsync(ViewModel.Location!, this);
                                                     });
        }

        /// <summary>
        /// Copies every view model value into the views. The copies are repeated in full on each
        /// call, so hidden parts can reappear when values change.
        /// </summary>
        protected override void SetupView(ScheduleDetailViewModel viewModel)
        {
            // The closures below capture this local, so the hint callback and the stamp loader
            // both use the view model passed to this call.
            var viewModel_ = viewModel;
            // The hint shows once: only when editing is enabled, the tutorial was not yet seen,
            // and no popup already exists.
            if (viewModel_.Commands?.Edit.Visibility == ScheduleDetailViewModel.CommandVisibility.Enabled &&
                viewModel_.GetIsTutorialShown() is false &&
                _hintBalloonPopup is null)
            {
                // この様にすることで、現在フォーカスを得ている Activity にHintを出せる。
                UIDispatcher.DispatchAndForget(() =>
                                               {
                                                   // The balloon is anchored to the scroll view. Its
                                                   // offset is 48 dip from the left and the action
                                                   // bar's height from the top.
                                                   var map = new HintBalloonView(this);
                                                   map.SetText(Resource.String.hint_message_scheduleDetail_tutorial);
                                                   // Dismissing the balloon marks the tutorial as
                                                   // shown, so it does not return on the next visit.
                                                   _hintBalloonPopup = map.Show(FindViewById<View>(Resource.Id.activityScheduleDetailScrollView)!,
                                                                                new Point((int)ViewHelper.DipToPixels(48), SupportActionBar.Height), // 上部閉じるボタンの真下に表示する。
                                                                                GravityFlags.Bottom | GravityFlags.Left,
                                                                                GravityFlags.Top | GravityFlags.Right,
                                                                                () => viewModel_.UpdateTutorialShown());
                                               });
            }

            // The title is written on every call, including before loading finishes.
            TitleText.Text = viewModel_.Title;

            var stampView = StampImage;
            // A stamp present makes the stamp image visible and starts loading it.
            if (viewModel_.Stamp is not null)
            {
                stampView.Visibility = ViewStates.Visible;
                // The image loads asynchronously; the view is visible already so the layout does
                // not shift when it arrives.
                loadStampAsync().Forget();

                // スタンプ画像を取得する。
                async Task loadStampAsync()
                {
                    // The bitmap is requested at the size or style for the ScheduleDetail usage
                    // and set on the view when the task completes.
                    var image = await StampHelper.LoadImageAsync(viewModel_.Stamp, StampUsage.ScheduleDetail);
                    stampView.SetImageBitmap(image);
                }
            }
            else
            {
                // Invisible rather than Gone keeps the space of the stamp, so the title does not
                // move between appointments.
                stampView.Visibility = ViewStates.Invisible;
            }

            // Start, end and the all-day flag are passed to the date control, which decides how to
            // display the range.
            var dateView = DateView!;
            dateView.StartsAt = viewModel_.StartsAt;
            dateView.EndsAt = viewModel_.EndsAt;
            dateView.IsAllday = viewModel_.IsAllday;

            // Iterates the same fixed order used when the rows were created.
            foreach (var type in _propertyViewTypes)
            {
                // Each row is updated every time, so a row made Gone earlier becomes visible again
                // when its value appears.
                if (_propertyViews.TryGetValue(type, out var view))
                    GetViewProperty(type, viewModel_).ApplyTo(view);
            }

            // The divider is shown when either the place or the comment is shown, and hidden only
            // when both are empty.
            LocationCommentDivider.Visibility = (!string.IsNullOrEmpty(viewModel_.Location) || !string.IsNullOrEmpty(viewModel_.Comment)).ToViewState();

            // The place area shows only when a location string is present.
            var locationAreaView = LocationAreaView!;
            locationAreaView.Visibility = (!string.IsNullOrEmpty(viewModel_.Location)).ToViewState();
            var locationText = LocationText!;
            // The text is updated only when a location exists; while the area is hidden, the old
            // text stays in the view unseen.
            if (!string.IsNullOrEmpty(viewModel_.Location))
                locationText.Text = viewModel_.Location;
            // A place that can open a map looks like a link in blue; otherwise it is plain black
            // and not clickable.
            if (viewModel_.CanOpenMap)
            {
                // Blue text together with clickability marks the place as a link to the map.
                locationText.SetTextColor(KnownColors.Blue.ToAndroidColor());
                locationAreaView.Clickable = true;
            }
            else
            {
                locationText.SetTextColor(KnownColors.Black.ToAndroidColor());
                locationAreaView.Clickable = false;
            }

            // The comment area shows only when there is a comment.
            CommentAreaView.Visibility = (!string.IsNullOrEmpty(viewModel_.Comment)).ToViewState();
            if (!string.IsNullOrEmpty(viewModel_.Comment))
            {
                var commentText = CommentText!;
                commentText.Text = viewModel_.Comment;
                // Comments can contain links, so auto linking is applied to the comment text.
                commentText.SetSelectedAutoLink();
            }

            // Both views share one visibility; they hide when there are no attachments.
            AttachmentsDivider.Visibility = AttachmentsRecyclerView!.Visibility = (viewModel_.AttachmentFiles.Count > 0).ToViewState();

            // Command visibility may have changed after loading, so the menu is built again.
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Until the view model is prepared and its commands exist, nothing is inflated, so the
        /// menu stays empty. The InvalidateOptionsMenu call in SetupView rebuilds it once loading
        /// finishes.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            // タブレットでActivityFragmentに乗せた時、OnCreateViewの後、OnCreateOptionsMenuする前に
            // 不正なタイミングでボタンが作成される事があり、その時にCommandsがnull設定されているケースがある。
            //（例えば、共有フォルダーの通知をクリックした時）
            if (ViewModel.Prepared.Value && ViewModel.Commands != null)
            {
                MenuInflater.Inflate(Resource.Menu.menu_schedule_detail, menu);

                // Each menu item's visibility follows the Visibility of the command it triggers.
                ApplyMenuItemVisibility(menu?.FindItem(Resource.Id.menuScheduleDetailAttach), ViewModel.Commands.Attach.Visibility);
                ApplyMenuItemVisibility(menu?.FindItem(Resource.Id.menuScheduleDetailEdit), ViewModel.Commands.Edit.Visibility);
                ApplyMenuItemVisibility(menu?.FindItem(Resource.Id.menuScheduleDetailShare), ViewModel.Commands.Share.Visibility);
                ApplyMenuItemVisibility(menu?.FindItem(Resource.Id.menuScheduleDetailCopy), ViewModel.Commands.Copy.Visibility);
                ApplyMenuItemVisibility(menu?.FindItem(Resource.Id.menuScheduleDetailDelete), ViewModel.Commands.Delete.Visibility);
            }

            // The base result decides whether the menu is shown, whether it was filled above or
            // left empty.
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Only Hidden changes the item; any other value leaves it visible as defined in the menu
        /// resource.
        /// </summary>
        internal static void ApplyMenuItemVisibility(IMenuItem? menuItem, ScheduleDetailViewModel.CommandVisibility visibility)
        {
            // A missing menu item, including one looked up in a null menu, is skipped.
            if (menuItem is null) return;

            // Items are never set visible here. They do not need to be, because the menu is
            // inflated afresh on every call and starts in its resource state.
            if (visibility == ScheduleDetailViewModel.CommandVisibility.Hidden)
                menuItem.SetVisible(false);
        }

        /// <summary>
        /// Builds the sharing payload and lets the user choose the target app.
        /// </summary>
        private async Task Share()
        {
            if (ViewModel.Commands == null) return;

            // Commands was checked above, so the Share command exists here.
            var payload = await ViewModel.Commands.Share.GetSharingPayloadAsync();
            // The intent is built from the payload before the switch to the main thread.
            var intent = payload.ToIntent();
            // The payload is built asynchronously, and the chooser must start on the main thread.
            await UIDispatcher.OnMainThread();
            StartActivity(Intent.CreateChooser(intent, GetString(Resource.String.share_chooser_title)));
        }

        /// <summary>
        /// Turns one property type into the row description: hidden when its value is empty,
        /// otherwise an icon, a text and an optional color.
        /// </summary>
        private static ViewProperty GetViewProperty(PropertyViewType viewType, ScheduleDetailViewModel viewModel)
        {
            switch (viewType)
            {
            // LabelColor may be null, and then the label row shows without the colored leading
            // drawable.
            case PropertyViewType.Label:
                return string.IsNullOrEmpty(viewModel.LabelName)
                           ? ViewProperty.Invisible
                           : new ViewProperty(Resource.Drawable.baseline_sell_24, viewModel.LabelName, viewModel.LabelColor?.ToAndroidColor());
            // CalendarColor is converted without a null check, so the calendar row always carries
            // a color when shown.
            case PropertyViewType.Calendar:
                // The calendar row shows only while the device calendar service is enabled and the
                // appointment has no stamp.
                return CalendarProviderCalendarService.IsEnabled is false || viewModel.Stamp is not null
                           ? ViewProperty.Invisible
                           : new ViewProperty(Resource.Drawable.baseline_calendar_24, viewModel.CalendarName, viewModel.CalendarColor.ToAndroidColor());
            // The reminder row has text only and no color.
            case PropertyViewType.Reminder:
                return string.IsNullOrEmpty(viewModel.ReminderDescription)
                           ? ViewProperty.Invisible
                           : new ViewProperty(Resource.Drawable.baseline_notifications_24, viewModel.ReminderDescription);
            // The repeat rule row shows only when the view model gives a description of it.
            case PropertyViewType.Routine:
                return string.IsNullOrEmpty(viewModel.RoutineDescription)
                           ? ViewProperty.Invisible
                           : new ViewProperty(Resource.Drawable.baseline_repeat_24, viewModel.RoutineDescription);
            default:
                // Any value outside the four listed types throws.
                throw new ArgumentOutOfRangeException(nameof(viewType), viewType, null);
            }
        }

        /// <summary>
        /// One row type for each property shown under the title.
        /// </summary>
        private enum PropertyViewType
        {
            Label,
            Calendar,
            Reminder,
            Routine
        }

        /// <summary>
        /// Describes one property row; Invisible is a shared instance that hides the row.
        /// </summary>
        private class ViewProperty
        {
            /// <summary>
            /// False only for the shared Invisible instance. The public constructor sets it to
            /// true.
            /// </summary>
            private bool Visible { get; }

            /// <summary>
            /// Private, so the only hidden instance is Invisible.
            /// </summary>
            private ViewProperty() => Visible = false;
            public static ViewProperty Invisible { get; } = new();

            /// <summary>
            /// Builds a visible row. The icon must be a drawable resource id.
            /// </summary>
            public ViewProperty([DrawableRes] int icon, string description, Color? color = null)
            {
                Visible = true;
                Icon = icon;
                Description = description;
                Color = color;
            }

            [DrawableRes] private int     Icon        { get; }
            private               string  Description { get; }
            private               Color?  Color       { get; }

            /// <summary>
            /// Writes this description into a row, or hides it.
            /// </summary>
            public void ApplyTo(OneLineListItem view)
            {
                // Gone removes the row from the layout so hidden rows leave no blank lines.
                if (Visible is false)
                {
                    view.Visibility = ViewStates.Gone;
                    return;
                }

                // Every visible row gets the same light black icon tint.
                view.IconTintList = KnownColors.LightBlack.ToColorStateList();
                view.SetIconResource(Icon);
                view.Title = Description;
                // The leading drawable and its tint are set only in this branch.
                if (Color is Color color)
                {
                    // Shows a leading drawable before the title, tinted below with the label or
                    // calendar color; only added when a color is given, so rows without one show
                    // plain text.
                    view.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(2131230959, 0, 0, 0);
                    // The tint takes the single color from the label or calendar.
                    view.TitleCompoundDrawableTintList = ColorStateList.ValueOf(color);
                }

                // Made visible last, so a row that an earlier call set to Gone appears again once
                // all its values are written.
                view.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// 引数。
        /// </summary>
        public class Args : ActivityArgs<ScheduleDetailActivity>, IOutsider
        {
            /// <summary>
            /// MessagePack stores these members under integer keys 0 and 1, so the numbers decide
            /// where each value is read back from serialized arguments.
            /// </summary>
            [Key(0)] public ScheduleDetailViewModel.ISerializableData Data     { get; set; }
            [Key(1)] public bool                                      IsModal  { get; set; }
            /// <summary>
            /// Excluded from serialization. It identifies this screen as the ScheduleDetail
            /// outsider type used in transition checks.
            /// </summary>
            [IgnoreMember] OutsiderType IOutsider.OutsiderType => OutsiderType.ScheduleDetail;

            /// <summary>
            /// Each overload wraps its id in the matching SerializableData kind. IsModal defaults
            /// to false, which selects the back button.
            /// </summary>
            public static Args Create(ClientScheduleId id, bool isModal = false)
                => new()
                   {
                       Data = new ScheduleDetailViewModel.SerializableData.Schedule(id),
                       IsModal = isModal
                   };
            /// <summary>
            /// A repeating appointment also needs its repeat order to pick one occurrence.
            /// </summary>
            public static Args Create(ClientRoutineId id, RepeatOrder repeatOrder, bool isModal = false)
                => new()
                   {
                       Data = new ScheduleDetailViewModel.SerializableData.RoutineSchedule(id, repeatOrder),
                       IsModal = isModal
                   };
            /// <summary>
            /// Overload for the id type named here; it is wrapped in the AnomalySchedule data kind.
            /// </summary>
            public static Args Create(ClientAnomalyRoutineId id, bool isModal = false)
                => new()
                   {
                       Data = new ScheduleDetailViewModel.SerializableData.AnomalySchedule(id),
                       IsModal = isModal
                   };
            /// <summary>
            /// Read-only ids are wrapped in their own data kind.
            /// </summary>
            public static Args Create(ReadOnlyScheduleId id, bool isModal = false)
                => new()
                   {
                       Data = new ScheduleDetailViewModel.SerializableData.ReadOnlySchedule(id),
                       IsModal = isModal
                   };
            /// <summary>
            /// Device calendar entries also carry refetchItemsOnSave, which is passed into their
            /// data.
            /// </summary>
            public static Args Create(CalendarProviderInstanceIdentifier id, bool isModal = false, bool refetchItemsOnSave = false)
                => new()
                   {
                       Data = new ScheduleDetailViewModel.SerializableData.CalendarProviderSchedule(id, refetchItemsOnSave),
                       IsModal = isModal
                   };

            /// <summary>
            /// Decides whether moving to another outsider screen is allowed from these arguments.
            /// </summary>
            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
            {
                // The type of the screen being moved to.
                var outsiderType = args.Outsider.OutsiderType;
                // このActivity自身と掲示板から遷移する時は例外なく許可。
                if (outsiderType == OutsiderType.ScheduleDetail || outsiderType == OutsiderType.Board)
                    return OutsiderTransitionPermission.Ignore;

                // Every other target type uses the base class's rule.
                return base.CanTransitToOutsider(args);
            }
        }

        /// <summary>
        /// Plain confirmation dialog for deleting an appointment that needs no scope choice.
        /// </summary>
        public class DirectDeleteDialog : OkCancelDialog
        {
            /// <summary>
            /// Title, message and OK button text come from string resources read through the given
            /// context.
            /// </summary>
            public static DirectDeleteDialog Create(Context context)
                => Create<DirectDeleteDialog, Result>(context.GetString(Resource.String.dialog_scheduleDetail_directDelete_title),
                                                      context.GetString(Resource.String.dialog_scheduleDetail_directDelete_message),
                                                      context.GetString(Resource.String.dialog_scheduleDetail_directDelete_ok));

            /// <summary>
            /// A separate Result type lets the constructor register a handler for this dialog's
            /// result by type.
            /// </summary>
            public new class Result : OkCancelDialog<Unit>.AnonymousResult { }
        }

        /// <summary>
        /// Its parameter is the list of scopes, which the result handler indexes with the selected
        /// position.
        /// </summary>
        public class SelectionDeleteDialog : DescriptableSingleChoiceItemsDialog<IReadOnlyList<RoutineApplicableScope>>
        {
            public static SelectionDeleteDialog Create(Context context, IReadOnlyList<RoutineApplicableScope> candidates, UserDate startDate)
            {
                // Builds one item per candidate, in candidate order, with a main text and a
                // description.
                var items = candidates.Select(x =>
                                              {
                                                  var item = new Item();
                                                  switch (x)
                                                  {
                                                  case RoutineApplicableScope.Only:
                                                      item.MainText = context.GetString(Resource.String.dialog_scheduleDetail_deleteRoutine_option_only_title);
                                                      item.Description = context.GetString(Resource.String.dialog_scheduleDetail_deleteRoutine_option_only_message);
                                                      break;
                                                  case RoutineApplicableScope.After:
                                                      item.MainText = context.GetString(Resource.String.dialog_scheduleDetail_deleteRoutine_option_following_title);
                                                      item.Description = context.GetString(Resource.String.dialog_scheduleDetail_deleteRoutine_option_following_message);
                                                      break;
                                                  case RoutineApplicableScope.All:
                                                      item.MainText = context.GetString(Resource.String.dialog_scheduleDetail_deleteRoutine_option_all_title);
                                                      // The all-occurrences message includes the start
                                                      // date of this appointment as year plus short date.
                                                      item.Description = string.Format(context.GetString(Resource.String.dialog_scheduleDetail_deleteRoutine_option_all_message), startDate.ToYearString() + startDate.ToShortString());
                                                      break;
                                                  default:
                                                      // Any scope other than Only, After or All in the
                                                      // candidates throws instead of showing an empty
                                                      // option.
                                                      throw new ArgumentOutOfRangeException(nameof(x), x, null);
                                                  }

                                                  return item;
                                              })
                                    .ToArray();
                // The dialog can be cancelled, and its positive button is labelled with the delete
                // string. The items array follows the same order as the candidates.
                return Create<SelectionDeleteDialog, Result>(candidates.ToArray(),
                                                             context.GetString(Resource.String.dialog_scheduleDetail_deleteRoutine_title),
                                                             context.GetString(Resource.String.dialog_scheduleDetail_deleteRoutine_message),
                                                             cancelable: true,
                                                             positiveButtonTitle: context.GetString(Resource.String.delete),
                                                             items);
            }

            /// <summary>
            /// A distinct Result type, so the registered handler receives only this dialog's
            /// choice.
            /// </summary>
            public new class Result : DescriptableSingleChoiceItemsDialog<IReadOnlyList<RoutineApplicableScope>>.AnonymousResult { }
        }
    }
}
