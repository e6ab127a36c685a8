/*
 * Android screen for creating or editing one schedule template: its title, place, memo, all-day
 * flag, time range, label and reminders. The base class creates the view model through
 * CreateViewModel, InitializeViewModel starts loading it from the passed Id, OnViewCreated builds
 * the label and reminder rows, and SetupView binds every view to the view model's observable
 * values. Dialogs and child activities report back through the result handlers registered in the
 * constructor, and those handlers write into the view model. The done menu item saves and closes.
 * Back and the toolbar close button go through a dirty check that may ask for confirmation first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using AndroidX.Core.Content;
using MessagePack;
using ColorStateList = Android.Content.Res.ColorStateList;
using Color = Android.Graphics.Color;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using static Garvivik.Client.Logics.Domains.RangedTimeEditor;
using static Garvivik.Client.Logics.Procedures.Calendar.ScheduleTemplate;
using Garvivik.Client.Logics.Procedures.Reminder;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Portrait only, and AdjustResize makes the window shrink when the soft keyboard opens, so the
    /// edit fields can still scroll into view.
    /// </summary>
    [Activity(
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ScheduleTemplateEditActivity : ViewModelActivityBase<ScheduleTemplateEditActivity.Args, ScheduleTemplateEditViewModel>
    {
        /// <summary>
        /// Arguments are serialized with MessagePack and matched by key index. Id goes straight to
        /// the view model's InitializeAsync, and null Args also passes null.
        /// </summary>
        [MessagePackObject(false)]
        public class Args : ActivityArgs<ScheduleTemplateEditActivity>
        {
            [Key(0)]
            public ClientScheduleTemplateId? Id { get; set; }

            /// <summary>
            /// Every request to move to an outside screen gets Ignore from this screen.
            /// </summary>
            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
                => OutsiderTransitionPermission.Ignore;
        }

        public class ConfirmCloseDialog : OkCancelDialog
        {
            public class Result : OkCancelDialog<Unit>.AnonymousResult
            {
            }

            /// <summary>
            /// isNew chooses between the add and edit wording for both the title and the message.
            /// The first argument is passed as an empty string. When OK is picked, the Result is
            /// handled in the constructor and the screen closes as canceled.
            /// </summary>
            public static ConfirmCloseDialog Create(Context context, bool isNew)
                => Create<ConfirmCloseDialog, Result>(string.Empty, context.GetString(isNew ? Resource.String.dialog_exit_without_save_title : Resource.String.dialog_exit_without_save_title_edit), context.GetString(isNew ? Resource.String.dialog_exit_without_save_message : Resource.String.dialog_exit_without_save_message_edit));
        }

        /// <summary>
        /// The screen requires the application to be started, uses the schedule template layout and
        /// shows a close-style toolbar.
        /// </summary>
        protected override bool RequireApplicationStarted => true;
        protected override int LayoutResource => Resource.Layout.activity_schedule_template_edit;
        protected override ToolbarType ToolbarType => ToolbarType.Close;

        /// <summary>
        /// Base class for one tappable row. A subclass supplies an observable of how the row should
        /// look and what a tap does. Initialize connects both to the row, and Dispose ends them.
        /// </summary>
        private abstract class PropertyView : IDisposable
        {
            /// <summary>
            /// Holds the look of a row at one moment. Each new value from the view model's streams
            /// builds a fresh instance and applies it.
            /// </summary>
            protected class ViewProperty
            {
                [global::AndroidX.Annotations.DrawableRes]
                private int Icon { get; }
                private string Description { get; }
                private Color? Color { get; }
                [global::AndroidX.Annotations.DrawableRes]
                private int? InnerIcon { get; }
                /// <summary>
                /// When IsEmpty is true, the title uses the sub paragraph colour, which dims
                /// placeholder text.
                /// </summary>
                private bool IsEmpty { get; }

                public ViewProperty([global::AndroidX.Annotations.DrawableRes] int icon, string description, Color? color = null, [global::AndroidX.Annotations.DrawableRes] int? innerIcon = null, bool isEmpty = false)
                {
                    Icon = icon;
                    Description = description;
                    Color = color;
                    InnerIcon = innerIcon;
                    IsEmpty = isEmpty;
                }

                /// <summary>
                /// Sets the icon tint, icon, title colour and text. A coloured dot is drawn before
                /// the title only when Color is set, and it uses InnerIcon if given, else a filled
                /// circle.
                /// </summary>
                public void ApplyTo(OneLineListItem view)
                {
                    view.IconTintList = KnownColors.LightBlack.ToColorStateList();
                    view.SetIconResource(Icon);
                    view.SetTitleColor(new Color(ContextCompat.GetColor(view.Context, IsEmpty ? Resource.Color.ja_paragraph_sub_color : Resource.Color.ja_paragraph_color)));
                    view.Title = Description;
                    if (Color != null)
                    {
                        view.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(InnerIcon ?? Resource.Drawable.ic_circle_20, 0, 0, 0);
                        view.TitleCompoundDrawableTintList = ColorStateList.ValueOf(Color.Value);
                    }
                }
            }

            public OneLineListItem View { get; }
            /// <summary>
            /// Using a SerialDisposable means that calling Initialize again disposes the previous
            /// subscriptions as soon as the new set is assigned.
            /// </summary>
            private readonly SerialDisposable _listener = new SerialDisposable();

            protected PropertyView(OneLineListItem view)
            {
                View = view;
            }

            /// <summary>
            /// Called once per row from SetupView. The appearance subscription and the click
            /// handler are gathered together so that both are replaced or disposed as one.
            /// </summary>
            public void Initialize(ScheduleTemplateEditViewModel viewModel, ScheduleTemplateEditActivity activity)
            {
                var subscriber = new CompositeDisposable();
                GetProperty(viewModel, activity)
                    .SubscribeWeakWithLogging(x => x.ApplyTo(View))
                    .AddTo(subscriber);

                View.ClickAsViewAction(activity, () => OnViewClickAsync(viewModel, activity)).AddTo(subscriber);
                _listener.Disposable = subscriber;
            }

            public void Dispose()
            {
                _listener.Dispose();
            }

            protected abstract IObservable<ViewProperty> GetProperty(ScheduleTemplateEditViewModel viewModel, Context context);
            protected abstract Task OnViewClickAsync(ScheduleTemplateEditViewModel viewModel, GarvivikActivityBase activity);

            public class Label : PropertyView
            {
                public Label(OneLineListItem view) : base(view)
                {
                }

                /// <summary>
                /// Nothing is emitted until the label id, name and colour have each produced a
                /// value; after that, any change redraws the row. With no label (id null) a thin
                /// ring is drawn, and otherwise a filled circle in the label colour.
                /// </summary>
                protected override IObservable<ViewProperty> GetProperty(ScheduleTemplateEditViewModel viewModel, Context context) =>
                    viewModel
                        .LabelDefinitionId
                        .CombineLatest(
                            viewModel.LabelName,
                            viewModel.LabelColor,
                            (id, name, color) => (id, name, color))
                        .Select(label => new ViewProperty(Resource.Drawable.ic_label, label.name, label.color.ToAndroidColor(), label.id == null ? Resource.Drawable.ic_circle_thin : Resource.Drawable.ic_circle_20));

                /// <summary>
                /// The selection dialog's predicate marks the current choice. The null entry counts
                /// as selected when no label is set, and otherwise the CalendarLabel whose Id
                /// matches does. UndefinedName comes from the static import of ScheduleTemplate.
                /// The choice is handled in the constructor.
                /// </summary>
                protected override Task OnViewClickAsync(ScheduleTemplateEditViewModel viewModel, GarvivikActivityBase activity)
                    => CalendarItemSourceSelectionDialog
                        .Create(
                            activity.GetString(Resource.String.ja_dialog_title_label),
                            viewModel.GetCalendarLabels(),
                            x => (x == null && viewModel.LabelDefinitionId.Value == null) || (x is CalendarLabel calendarLabel && calendarLabel.Id == viewModel.LabelDefinitionId.Value),
                            UndefinedName)
                        .ShowAsync(activity);
            }

            public class Reminder : PropertyView
            {
                public Reminder(OneLineListItem view) : base(view)
                {
                }

                protected override IObservable<ViewProperty> GetProperty(ScheduleTemplateEditViewModel viewModel, Context context)
                    => viewModel
                        .Reminders
                        .CombineLatest(
                            viewModel.IsAllday,
                            (reminders, isAllday) =>
                            {
                                // With no reminders the row shows a placeholder in the dimmed
                                // style. Otherwise it shows the reminders formatted according to
                                // the all-day flag.
                                if (!reminders.Any())
                                    return new ViewProperty(Resource.Drawable.ic_alarm, context.GetString(Resource.String.ja_sch_edit_reminder_empty), isEmpty: true);
                                else
                                    return new ViewProperty(Resource.Drawable.ic_alarm, reminders.ToScheduleDetailString(isAllday));
                            });

                protected override Task OnViewClickAsync(ScheduleTemplateEditViewModel viewModel, GarvivikActivityBase activity)
                {
                    // The all-day flag decides which picker opens, and both get the current
                    // reminders. Their results come back to the constructor handlers, which write
                    // AlldayReminders or PeriodReminders.
                    if (viewModel.IsAllday == null) return Task.CompletedTask;

                    if (viewModel.IsAllday.Value)
                        activity.StartActivityForResult(new AlldayReminderSingleSelectionActivity.Args() { ReminderSelections = viewModel.Reminders.Value }.ToIntent(activity), 0);
                    else
                        activity.StartActivityForResult(new ScheduleReminderSingleSelectionActivity.Args() { ReminderSelections = viewModel.Reminders.Value }.ToIntent(activity), 0);

                    return Task.CompletedTask;
                }
            }
        }

        /// <summary>
        /// Filled in OnViewCreated and initialized in SetupView, in the same order as the
        /// generators.
        /// </summary>
        private readonly List<PropertyView> _propertyViews = new List<PropertyView>();

        /// <summary>
        /// The row order on screen follows this array: label first, then reminders. A new row type
        /// needs a PropertyView subclass and an entry here.
        /// </summary>
        private static readonly IReadOnlyList<Func<OneLineListItem, PropertyView>> _propertyViewGenerators = new Func<OneLineListItem, PropertyView>[]
        {
            x => new PropertyView.Label(x),
            x => new PropertyView.Reminder(x),
        };

        /// <summary>
        /// Result handlers are matched by result type, so each dialog or child activity opened here
        /// routes its answer to one of these lambdas.
        /// </summary>
        public ScheduleTemplateEditActivity()
        {
            this.RegisterOnViewResult((ConfirmCloseDialog.Result result) =>
            {
                if (result.IsCanceled)
                    return;

                // Confirming discards the edits and closes as canceled.
                CloseCore(true);
            });

            this.RegisterOnViewResult(async (CalendarItemSourceSelectionDialog.Result result) =>
            {
                if (result.IsCanceled)
                    return;

                // The picked entry may be the create-label item, which opens the label editor with
                // a suggested colour and palette. Any other entry passes its label id. A non-label
                // entry, such as the null entry, passes null through the as-cast and clears the
                // label.
                if (result.Parameter[result.SelectedIndex] is CalendarItemSourceSelectionDialog.LabelCreationItemParameters)
                {
                    var (color, colors) = await ViewModel.GetLabelColorForCreationAsync();
                    await CalendarLabelEditDialog.CreateForCreation(color, colors).ShowAsync(this);
                }
                else
                    await ViewModel.UpdateLabelAsync((result.Parameter[result.SelectedIndex] as CalendarItemSourceSelectionDialog.LabelItemParameters)?.LabelDefinitionId);
            });

            this.RegisterOnViewResult(async (CalendarLabelEditDialog.Result x) =>
            {
                if (x.IsCanceled)
                    return;

                // This handler expects the creation form of the label dialog, which carries no
                // Parameter.
                Logger.Assert(x.Parameter == null);

                var creationResult = await ViewModel.CreateCalendarLabelAsync(x.Name ?? "", x.SelectedColor);
                // Returns to the UI thread after the await before showing messages or touching
                // bound values.
                await UIDispatcher.OnMainThread();
                creationResult.DisplayMessageIfNeeded(this);

                if (!creationResult.IsSucceeded)
                    return;

                // A newly created label becomes the template's label at once.
                ViewModel.UpdateLabel(creationResult.Data);
            });

            this.RegisterOnViewResult((AlldayReminderSingleSelectionActivity.Result x) =>
            {
                // The selections are stored as a sorted set, so the reminder order does not depend
                // on the order the picker returned them in.
                ViewModel.AlldayReminders.Value = x.ReminderSelections.ToImmutableSortedSet();
            });

            this.RegisterOnViewResult((ScheduleReminderSingleSelectionActivity.Result x) =>
            {
                ViewModel.PeriodReminders.Value = x.ReminderSelections.ToImmutableSortedSet();
            });

            this.RegisterOnViewResult((RangedTimePickerActivity.RangedTimePickerResult result) =>
            {
                // The background animation started in ShowRangedTimePicker is reset even when the
                // picker was canceled.
                result.ResetAnimation(FindViewById(Resource.Id.bg_animation));

                if (result.IsCanceled)
                    return;

                if (ViewModel.IsAllday == null) return;

                // Start and end are copied only for a timed range. Choosing all-day keeps the
                // previous times.
                ViewModel.IsAllday.Value = result.IsAllday;
                if (!result.IsAllday)
                {
                    ViewModel.StartTime.Value = result.Start.Value;
                    ViewModel.EndTime.Value = result.Due.Value;
                }
            });

            // The screen closes with isCanceled false only when saving succeeds. On failure it
            // stays open after any message is shown.
            RegisterMenuAction(Resource.Id.menu_done, async x =>
            {
                var result = await ViewModel.SaveAsync();
                await UIDispatcher.OnMainThread();
                result.DisplayMessageIfNeeded(this);

                if (result.IsSucceeded) CloseCore(false);
            });
        }

        protected override ScheduleTemplateEditViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new ScheduleTemplateEditViewModel(this);

        /// <summary>
        /// Loading is started without awaiting it. The views fill in once the view model's
        /// observables emit.
        /// </summary>
        protected override void InitializeViewModel(ScheduleTemplateEditViewModel viewModel, Args args)
            => viewModel.InitializeAsync(args?.Id).Forget();

        protected override void OnViewCreated()
        {
            // Clearing first stops rows from piling up when the view is created again.
            _propertyViews.Clear();

            var properties = FindViewById<LinearLayout>(Resource.Id.properties);
            foreach (var generator in _propertyViewGenerators)
            {
                var view = new OneLineListItem(this);
                properties.AddView(view);

                _propertyViews.Add(generator(view));
            }

            // The comparison keeps the switch and view model from feeding each other endlessly,
            // because SetupView also sets Checked from IsAllday.
            FindViewById<SwitchCompat>(Resource.Id.allday_switch).CheckedChange += (sender, e) =>
            {
                if (ViewModel.IsAllday == null) return;

                if (e.IsChecked != ViewModel.IsAllday.Value)
                    ViewModel.IsAllday.Value = e.IsChecked;
            };
        }

        protected override void SetupView(ScheduleTemplateEditViewModel viewModel)
        {
            var rangedTime = FindViewById<RangedTime>(Resource.Id.time);

            Title = viewModel.IsEdit ? GetString(Resource.String.ja_title_sch_edit) : GetString(Resource.String.ja_title_sch_add);

            // Each change in CanSave rebuilds the menu, so OnCreateOptionsMenu can re-read it and
            // enable or disable the done button.
            viewModel.CanSave?.SubscribeWeakWithLogging(x => { InvalidateOptionsMenu(); }).AddTo(SetupViewCleanable);

            // The range view is redrawn whenever any one of the all-day flag, start or end
            // changes, once all three have a value.
            viewModel.IsAllday.CombineLatest(viewModel.StartTime, viewModel.EndTime, (isAllday, startTime, endTime) => (isAllday, startTime, endTime)).SubscribeWeakWithLogging(x => rangedTime.Update(x.startTime, x.endTime, x.isAllday, false)).AddTo(SetupViewCleanable);

            viewModel.IsAllday?.SubscribeWeakWithLogging(x =>
            {
                FindViewById<TextView>(Resource.Id.allday_switch_text).Text = x ? GetString(Resource.String.ja_allday) : GetString(Resource.String.ja_allday_off);
                FindViewById<SwitchCompat>(Resource.Id.allday_switch).Checked = x;
            }).AddTo(SetupViewCleanable);

            _propertyViews.ForEach(x => x.Initialize(viewModel, this));

            // A tap anywhere on the range opens the picker at the start hours, just as tapping the
            // start time does. While all-day is on, the taps do nothing.
            rangedTime.ClickAsViewAction(this, () =>
            {
                if (ViewModel.IsAllday == null) return;
                if (ViewModel.IsAllday.Value) return;
                ShowRangedTimePicker(EditTarget.StartHours);
            }).AddTo(SetupViewCleanable);

            rangedTime.StartTimeClicked.SubscribeAsViewAction(this, _ =>
            {
                if (ViewModel.IsAllday == null) return;
                if (ViewModel.IsAllday.Value) return;
                ShowRangedTimePicker(EditTarget.StartHours);
            }).AddTo(SetupViewCleanable);
            rangedTime.EndTimeClicked.SubscribeAsViewAction(this, _ =>
            {
                if (ViewModel.IsAllday == null) return;
                if (ViewModel.IsAllday.Value) return;
                ShowRangedTimePicker(EditTarget.EndHours);
            }).AddTo(SetupViewCleanable);

            // Title, place and memo fields are bound both ways, so typing updates the view model
            // and changes from the view model update the fields.
            FindViewById<EditText>(Resource.Id.title_edit).BindTwoWay(viewModel.ScheduleTitle).AddTo(SetupViewCleanable);

            FindViewById<EditText>(Resource.Id.place_edit).BindTwoWay(viewModel.Location).AddTo(SetupViewCleanable);

            FindViewById<EditText>(Resource.Id.memo).BindTwoWay(viewModel.Comment).AddTo(SetupViewCleanable);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_done_item, menu);
            menu?.SetActionViewItemSelected(this);
            // The done item uses an action view, so its enabled state is set on that view's inner
            // button. A null CanSave leaves it disabled.
            var doneButton = menu?.FindItem(Resource.Id.menu_done)?.ActionView?.FindViewById(Android.Resource.Id.Button1);
            if (doneButton != null)
                doneButton.Enabled = ViewModel.CanSave?.Value ?? false;
            return base.OnCreateOptionsMenu(menu);
        }

        private void ShowRangedTimePicker(EditTarget target)
        {
            if (ViewModel.IsAllday == null) return;
            var args = RangedTimePickerActivity.Args.CreateDefined(ViewModel.IsAllday.Value, ViewModel.StartTime.Value, ViewModel.EndTime.Value, target);
            // The current scroll offset is passed so that the opening animation starts from where
            // the range view appears on screen.
            var scrollY = FindViewById<NestedScrollView>(Resource.Id.bg_scroll).ScrollY;
            args.StartActivityWithAnimation(this, Resource.Id.bg_animation, scrollY);
        }

        // Toolbar back button
        public override bool OnSupportNavigateUp()
        {
            // Returning false leaves closing entirely to OnBackPressed and its dirty check.
            OnBackPressed();
            return false;
        }

        public override void OnBackPressed() => CloseWithDataCheckAsync().Forget();

        private async Task CloseWithDataCheckAsync()
        {
            // With unsaved changes the screen only shows the dialog here. Closing then happens in
            // the dialog's result handler if the user confirms.
            if (ViewModel.IsDirty)
            {
                await ConfirmCloseDialog.Create(this, !ViewModel.IsEdit).ShowAsync(this);
                return;
            }

            CloseCore(true);
        }

        private void CloseCore(bool isCanceled)
        {
            // isCanceled is true for back or discard and false after a successful save.
            FinishWithResult(new ScheduleTemplateEditResult(isCanceled));
        }
    }
}
