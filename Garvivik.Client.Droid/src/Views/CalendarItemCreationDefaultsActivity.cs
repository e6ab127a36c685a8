/*
 * Shows the defaults used when calendar items are created: default schedule and stamp calendars,
 * the all-day switch and two default reminders. GetItemsCore builds the rows from view model
 * values; tapping a row opens a selection dialog or activity, and each kind of result comes back
 * to a handler registered in the constructor, which updates the view model and then reloads.
 * Choosing "create" in a calendar dialog first opens a label-creation dialog, and that dialog's
 * result creates the label and makes it the default. The two calendar rows use their own item and
 * view holder so the description can carry a label icon tinted with the calendar's colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Media;
using Item = Garvivik.Client.Droid.Views.DescriptableActionSheetDialog.Item;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_calendar_item_creation_defaults", ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class CalendarItemCreationDefaultsActivity : ListViewActivityBase<CalendarItemCreationDefaultsActivity.Args, CalendarItemCreationDefaultsViewModel>
    {
        protected override bool RequireApplicationStarted => true;

        protected override ToolbarType ToolbarType => ToolbarType.Back;

        /// <summary>
        /// Resuming does not reload; every result handler reloads on its own after applying a
        /// change.
        /// </summary>
        protected override bool RequireReloadOnResumed => false;

        public CalendarItemCreationDefaultsActivity()
        {
            // Result of the schedule calendar picker: the runtime type of the chosen parameter
            // decides between an existing label, an external calendar and a new label.
            RegisterOnViewResult<CalendarItemSourceSelectionDialog.Result>(async x =>
                {
                    if (x.IsCanceled) return;

                    // Parameter is indexed by SelectedIndex, so the dialog's parameters must line
                    // up one to one with its items.
                    var result = x.Parameter[x.SelectedIndex];
                    if (result is CalendarItemSourceSelectionDialog.LabelItemParameters labelDefinitionParameter)
                    {
                        await ViewModel.UpdateDefaultScheduleCalendarAsync(labelDefinitionParameter.LabelDefinitionId);
                        await ViewModel.ReloadAsync();
                    }
                    else if (result is CalendarItemSourceSelectionDialog.ExternalCalendarItemParameters externalCalendarItemParameters)
                    {
                        await ViewModel.UpdateDefaultScheduleCalendarAsync(externalCalendarItemParameters.ExternalCalendarKey);

                        // ExternalCalendar の反映においては UserSetting の情報 (ClientExternalCalendar.LocalId) が必要なので、
                        // Fetch(= ローカル DB から再取得) だと不十分で、ローカルデータの Sync まで完了した後に更新できるよう Reload にしている
                        await ViewModel.ReloadAsync();
                    }
                    else if (result is CalendarItemSourceSelectionDialog.LabelCreationItemParameters)
                    {
                        // No default changes here; the CalendarLabelEditDialog handler below
                        // creates the label and then sets it as the schedule default.
                        var (color, selections) = await ViewModel.GetLabelColorForCreationAsync();
                        await CalendarLabelEditDialog.CreateForCreation(color, selections).ShowAsync(this);
                    }
                });

            RegisterOnViewResult<CalendarLabelEditDialog.Result>(async x =>
                {
                    if (x.IsCanceled) return;

                    // Expects a null Parameter, as for a dialog opened through CreateForCreation
                    // above.
                    Logger.Assert(x.Parameter == null);
                    // A null name is sent as an empty string; any validation is left to
                    // CreateCalendarLabelAsync.
                    var creationResult = await ViewModel.CreateCalendarLabelAsync(x.Name ?? "",x.SelectedColor);

                    // Switches back to the main thread before showing the creation message.
                    await UIDispatcher.OnMainThread();
                    creationResult.DisplayMessageIfNeeded(this);

                    // On failure only the message is shown and the default is left unchanged.
                    if (!creationResult.IsSucceeded) return;

                    // creationResult.Data is passed on as the new label's id to become the
                    // schedule default.
                    await ViewModel.UpdateDefaultScheduleCalendarAsync(creationResult.Data);
                    await ViewModel.ReloadAsync();
                });

            RegisterOnViewResult<DefaultStampCalendarSelectionDialog.Result>(async x =>
                {
                    if (x.IsCanceled) return;

                    // SelectedIndex equal to Parameter.Count means the trailing create item, which
                    // has no id; for example, with three labels, indices 0 to 2 map to label ids
                    // and index 3 opens the creation dialog.
                    if (x.SelectedIndex == x.Parameter.Count)
                    {
                        var (color, selections) = await ViewModel.GetLabelColorForCreationAsync();
                        await StampCalendarLabelCreationDialog.Create(color, selections).ShowAsync(this);
                    }
                    else
                    {
                        var labelId = x.Parameter[x.SelectedIndex];
                        await ViewModel.UpdateDefaultStampCalendarAsync(labelId);
                        await ViewModel.ReloadAsync();
                    }
                });

            // Same create-then-set flow as for the schedule calendar, but the new label becomes
            // the stamp default.
            RegisterOnViewResult<StampCalendarLabelCreationDialog.Result>(async x =>
                {
                    if (x.IsCanceled) return;

                    var creationResult = await ViewModel.CreateCalendarLabelAsync(x.Name ?? "", x.SelectedColor);

                    await UIDispatcher.OnMainThread();
                    creationResult.DisplayMessageIfNeeded(this);

                    if (!creationResult.IsSucceeded) return;

                    await ViewModel.UpdateDefaultStampCalendarAsync(creationResult.Data);
                    await ViewModel.ReloadAsync();
                });

            // Reminder results are applied without a cancel check; the returned selections are
            // saved as given.
            RegisterOnViewResult<AlldayReminderSingleSelectionActivity.Result>(async x =>
                {
                    await ViewModel.UpdateDefaultAlldayReminderAsync(x.ReminderSelections);
                    await ViewModel.ReloadAsync();
                });
            RegisterOnViewResult<ScheduleReminderSingleSelectionActivity.Result>(async x =>
                {
                    await ViewModel.UpdateDefaultScheduleReminderAsync(x.ReminderSelections);
                    await ViewModel.ReloadAsync();
                });
        }

        protected override CalendarItemCreationDefaultsViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new CalendarItemCreationDefaultsViewModel(lifecycle);
        }

        /// <summary>
        /// Rows come in a fixed order: schedule calendar, stamp calendar, all-day switch, all-day
        /// reminder, schedule reminder. Texts and colours are read from the view model when the
        /// rows are built.
        /// </summary>
        protected override IEnumerable<IListViewItem> GetItemsCore()
        {
            // Uses the custom row type for its coloured icon; the picker receives the schedule
            // sources and IsDefaultCalendarItemSource to test each one.
            yield return new CalendarItemCreationDefaultsViewNavigationItem(GetString(Resource.String.miscellaneous_preference_item_calendar_item_creation_defaults_schedule_default_calendar),
                                                                            ViewModel.ScheduleDefaultCalendarText,
                                                                            ViewModel.ScheduleDefaultCalendarColor,
                                                                            async () => await CalendarItemSourceSelectionDialog.Create(GetString(Resource.String.miscellaneous_preference_item_calendar_item_creation_defaults_schedule_default_calendar),
                                                                                                                                       ViewModel.GetItemSourcesForSchedules(),
                                                                                                                                       x => ViewModel.IsDefaultCalendarItemSource(x))
                                                                                                                       .ShowAsync(this));
            // The current default stamp label id is passed in so the dialog can highlight it.
            yield return new CalendarItemCreationDefaultsViewNavigationItem(GetString(Resource.String.miscellaneous_preference_item_calendar_item_creation_defaults_stamp_default_calendar),
                                                                            ViewModel.StampDefaultCalendarText,
                                                                            ViewModel.StampDefaultCalendarColor,
                                                                            async () => await DefaultStampCalendarSelectionDialog.Create(this, ViewModel.GetItemSourcesForStamps(), ViewModel.GetDefaultStampScheduleLabelDefinitionId())
                                                                                                                                 .ShowAsync(this));

            // Allday Defaults
            yield return new ListViewItem.Switch(GetString(Resource.String.miscellaneous_preference_item_calendar_item_creation_defaults_allday_reservation),
                                                 ViewModel.IsDefaultScheduleAll,
                                                 x => ViewModel.SwitchAlldayDefaultsAsync(x));
            // The current selections go into the reminder activity, and its Result comes back to
            // the handler registered in the constructor.
            yield return new ListViewItem.Navigation(GetString(Resource.String.miscellaneous_preference_item_calendar_item_creation_defaults_allday_reservation_reminder_default),
                                                     ViewModel.AlldayDefaultReminderText,
                                                     () => StartActivityForResult<AlldayReminderSingleSelectionActivity>(new AlldayReminderSingleSelectionActivity.Args
                                                                                                                         {
                                                                                                                             ReminderSelections = ViewModel.AlldayDefaultSelections,
                                                                                                                             TitleId = Resource.String.miscellaneous_preference_item_calendar_item_creation_defaults_allday_reservation_reminder_default,
                                                                                                                         }));
            yield return new ListViewItem.Navigation(GetString(Resource.String.miscellaneous_preference_item_calendar_item_creation_defaults_schedule_reservation_reminder_default),
                                                     ViewModel.DefaultReminderText,
                                                     () => StartActivityForResult<ScheduleReminderSingleSelectionActivity>(new ScheduleReminderSingleSelectionActivity.Args
                                                                                                                           {
                                                                                                                               ReminderSelections = ViewModel.ScheduleDefaultSelections,
                                                                                                                               TitleId = Resource.String.miscellaneous_preference_item_calendar_item_creation_defaults_schedule_reservation_reminder_default,
                                                                                                                           }));
        }

        protected override void InitializeViewModel(CalendarItemCreationDefaultsViewModel viewModel, Args args)
        {
            // As in other screens, the initialization task is passed to Forget rather than
            // awaited.
            viewModel.InitializeAsync().Forget();
        }

        protected override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int typeHashCode)
        {
            // View types are the hash code of the item type, matching ViewType on the navigation
            // item, so only that hash gets the custom holder and every other type goes to the
            // base.
            if (typeHashCode != typeof(CalendarItemCreationDefaultsViewNavigationItem).GetHashCode())
                return base.OnCreateViewHolder(parent, typeHashCode);

            return new CalendarItemCreationDefaultsViewHolder(this, ViewLifecycleOwner);
        }

        public class Args : ActivityArgs<CalendarItemCreationDefaultsActivity>
        {
        }

        private partial class CalendarItemCreationDefaultsViewHolder : ListViewItemViewHolder<TwoLineListItem, CalendarItemCreationDefaultsViewNavigationItem>
        {
            private readonly CalendarItemCreationDefaultsViewModel _viewModel;
            /// <summary>
            /// Holds the subscriptions of the current binding; assigning a new one disposes the
            /// previous, so a recycled holder stops following the item it showed before.
            /// </summary>
            private readonly SerialDisposable _onContentChanged;

            /// <summary>
            /// Taps go to the activity's OnItemClick, as the standard navigation rows do.
            /// </summary>
            public CalendarItemCreationDefaultsViewHolder(CalendarItemCreationDefaultsActivity activity, Components.ILifecycleOwner owner) : base(owner, new TwoLineListItem(activity))
            {
                _viewModel = activity.ViewModel;
                _onContentChanged = new SerialDisposable();
                // AdapterPosition is read when the tap happens, so it reflects where the holder is
                // at that moment.
                EventHandlerHelper.ClickAsViewAction(ItemView, activity, () => activity.OnItemClick(AdapterPosition), ExecutingViewState.KeepCurrent);
            }

            protected override void Bind(CalendarItemCreationDefaultsViewNavigationItem item, ViewStates iconVisibility)
            {
                ItemView.Title = item.Title; // ここでは Title は変わるようにしない。例外あんまり見たくないので
                // The current values are applied directly; the subscriptions below only handle
                // later changes.
                ItemView.Description = item.Description.Value;
                SetColor(item.Color.Value);

                // Both subscriptions are combined into one disposable, so the next Bind or Cleanup
                // cancels them together.
                _onContentChanged.Disposable = StableCompositeDisposable.Create(
                    item.Description.SkipLatestValueOnSubscribe()
                        .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                        .SubscribeWeakWithLogging(x => ItemView.Description = x),
                    item.Color.SkipLatestValueOnSubscribe()
                        .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                        .SubscribeWeakWithLogging(SetColor));

                // Tints the label icon with the given colour and places it at the start of the
                // description; the drawable is fetched again on each call.
                void SetColor(Android.Graphics.Color color)
                {
                    var drawable = ContextCompat.GetDrawable(ItemView.Context, Resource.Drawable.ic_label_24dp);

                    ItemView.DescriptionCompoundDrawableTintList = Android.Content.Res.ColorStateList.ValueOf(color);
                    ItemView.SetDescriptionCompoundDrawablesRelativeWithIntrinsicBounds(drawable, null, null, null);
                }
            }

            public override void Cleanup()
            {
                base.Cleanup();
                // Disposes the current subscriptions after the base cleanup; once disposed, a
                // SerialDisposable also disposes anything assigned to it later.
                _onContentChanged.Dispose();
            }
        }

        private class CalendarItemCreationDefaultsViewNavigationItem : IListViewItem
        {
            /// <summary>
            /// Optional tap action; OnClick falls back to a completed task when it is null.
            /// </summary>
            private readonly Func<Task>? _onClick;

            bool IListViewItem.IsClickable => true;

            bool IListViewItem.HasDivider => false;

            /// <summary>
            /// Must equal the value OnCreateViewHolder compares against, or these rows would get
            /// the base holder.
            /// </summary>
            int IListViewItem.ViewType => typeof(CalendarItemCreationDefaultsViewNavigationItem).GetHashCode();

            /// <summary>
            /// Visibility and enabled state start true and are never changed by this class.
            /// </summary>
            IReadOnlyReactiveProperty<bool> IListViewItem.IsVisible { get; } = new ReactiveProperty<bool>(true);

            IReadOnlyReactiveProperty<bool> IListViewItem.Enabled { get; } = new ReactiveProperty<bool>(true);

            public string Title { get; }

            public IReadOnlyReactiveProperty<string> Description { get; }

            public IReadOnlyReactiveProperty<Android.Graphics.Color> Color { get; }

            /// <summary>
            /// The view model hands its texts and colours as values, so each is wrapped, as
            /// ListViewItem.Navigation wraps a plain description.
            /// </summary>
            public CalendarItemCreationDefaultsViewNavigationItem(string title, string description, Android.Graphics.Color color, Func<Task>? onClick)
            {
                Title = title;
                // The descriptions and colours passed in are wrapped once, so these properties
                // keep the values the row was built with.
                Description = new ReactiveProperty<string>(description);
                Color = new ReactiveProperty<Android.Graphics.Color>(color);
                _onClick = onClick;
            }

            public Task OnClick()
            {
                // A null action yields Task.CompletedTask, so callers can always await the result.
                return _onClick?.Invoke() ?? Task.CompletedTask;
            }
        }

        /// <summary>
        /// Its Parameter holds one label id per label, while its items have one extra create entry
        /// at the end.
        /// </summary>
        public class DefaultStampCalendarSelectionDialog : DescriptableActionSheetDialog<IReadOnlyList<ClientCalendarLabelDefinitionId>>
        {
            public static DefaultStampCalendarSelectionDialog Create(Context context, IReadOnlyList<CalendarLabel> labels, ClientCalendarLabelDefinitionId currentId)
            {
                // IsHighlighted marks the label whose id equals currentId; at most the matching
                // labels are highlighted.
                var items = labels.Select(x => new Item
                                 {
                                     MainText = x.Name,
                                     IconResource = Resource.Drawable.ic_label_24dp,
                                     IsFixedDrawableSize = true,
                                     IconColor = x.Color,
                                     IsHighlighted = x.Id == currentId,
                                 })
                                  .Append(new Item
                                          {
                                              MainText = Android.App.Application.Context.GetString(Resource.String.common_create),
                                              IsCreateNew = true,
                                          })
                                  .ToArray();

                // The id array becomes the dialog's Parameter, so its length equals the label
                // count and the create item's index equals Parameter.Count.
                return Create<DefaultStampCalendarSelectionDialog, Result>(labels.Select(x => x.Id).ToArray(), context.GetString(Resource.String.miscellaneous_preference_item_calendar_item_creation_defaults_stamp_default_calendar), null, true, items);
            }

            /// <summary>
            /// Its own Result type lets the activity register a handler for this dialog's result
            /// separately from the other dialogs.
            /// </summary>
            public class Result : AnonymousResult
            {
            }
        }
    }
}
