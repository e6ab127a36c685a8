/*
 * Edits a single task: it builds the editor view, binds its controls to the view model, and turns
 * the results of dialogs and child activities back into view model changes. The constructor
 * registers every result handler and menu action once. The view-created handler then builds the
 * attachment adapter and one property row per generator. SetupView subscribes the view model's
 * observables and initializes whatever rows _propertyViews holds at that moment, so the rows must
 * already be built. Saving runs through RequestSave and may detour through a scope dialog.
 * CloseCore finally sets the hosting activity's result in the shape that ParentType selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Logics.Procedures.Reminder;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Media;
using MessagePack;
using static Garvivik.Client.Droid.ViewModels.TaskEditViewModel;
using Color = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Implements the creation-fragment interface by exposing the view model through it. Arguments
    /// arrive as a serialized Args instance, and the view model is created per view-state
    /// lifecycle.
    /// </summary>
    public class TaskEditFragment
        : ViewModelFragmentBase<TaskEditFragment.Args, TaskEditViewModel>,
          ICalendarItemCreationFragment
    {
        /// <summary>
        /// Tint for the star image while it is off; SetupView clears the tint when the task is
        /// starred so the drawable shows its own colors.
        /// </summary>
        private static readonly Android.Content.Res.ColorStateList _starTint
            = KnownColors.LightBlack.ToColorStateList();

        /// <summary>
        /// Row order in property_editor_container follows this list: project, labels, reminders,
        /// routine. The collapsed-detail overlay in SetupView looks up the Project row to get its
        /// height, and hides itself if that row is missing.
        /// </summary>
        private static readonly IReadOnlyList<Func<OneLineListItem, PropertyView>> _propertyViewGenerators
            = new Func<OneLineListItem, PropertyView>[]
              {
                  x => new PropertyView.Project(x),
                  x => new PropertyView.Label(x),
                  x => new PropertyView.Reminder(x),
                  x => new PropertyView.Routine(x),
              };

        #region クラス定義

        /// <summary>
        /// Serialized with MessagePack through the Key indices 0 and 1, so those indices must stay
        /// stable for stored arguments to read back. Code builds instances through Create, and the
        /// parameterless constructor is reserved for the serializer.
        /// </summary>
        public class Args : FragmentArgs<TaskEditFragment>
        {
            /// <summary>
            ///     インスタンスを取得します。
            /// </summary>
            public static Args Create(
                TaskEditViewModel.IEditorParameters data,
                ParentType parentType)
            {
                return new Args(data, parentType);
            }

            /// <summary>
            ///     ビューモデルのデータを取得・設定します。
            /// </summary>
            [Key(0)]
            public TaskEditViewModel.IEditorParameters Data { get; set; } = default!;

            /// <summary>
            ///     親の種類を取得・設定します。
            /// </summary>
            [Key(1)]
            public ParentType ParentType { get; set; } = default!;

            /// <summary>
            ///     インスタンスを初期化します。
            /// </summary>
            [UsedImplicitly]
            [Obsolete("シリアライザー専用です。", true)]
            public Args()
            {
            }

            /// <summary>
            /// Both values are stored as given; a null Data is only rejected later, in
            /// InitializeViewModel.
            /// </summary>
            private Args(Garvivik.Client.Droid.ViewModels.TaskEditViewModel.IEditorParameters data, ParentType parentType)
            {
                Data = data;
                ParentType = parentType;
            }
        }

        /// <summary>
        /// Chooses which result type CloseCore builds (task edit result or calendar item creation
        /// result) when the hosting activity is closed.
        /// </summary>
        public enum ParentType
        {
            TaskEditActivity,
            CalendarItemCreationActivity, 
        }
        /// <summary>
        /// Carries the candidate scopes as its parameter, so the SelectionSaveDialog.Result handler
        /// can map SelectedIndex back to a RoutineApplicableScope.
        /// </summary>
        public class SelectionSaveDialog
            : SingleChoiceItemsDialog<IReadOnlyList<RoutineApplicableScope>>
        {
            public static SelectionSaveDialog Create(
                IReadOnlyList<RoutineApplicableScope> candidates)
            {
                // Each scope value maps to a label; After is shown as "this and later items".
                // Any other value throws, so the candidates may hold only these three.
                var items = candidates.Select(
                                          x => x switch
                                          {
                                              RoutineApplicableScope.Only => Application.Context.GetString(Resource.String.edit_action_application_current_item_title),
                                              RoutineApplicableScope.After => Application.Context.GetString(Resource.String.edit_action_application_current_and_after_items_title),
                                              RoutineApplicableScope.All => Application.Context.GetString(Resource.String.edit_action_application_all_items_title),
                                              _ => throw new ArgumentOutOfRangeException(nameof(x), x, null),
                                          })
                                     .ToArray();

                // The candidates array and the label array are parallel: index i in the labels
                // names scope i, which is what the result handler relies on when it reads
                // Parameter[SelectedIndex].
                return Create<SelectionSaveDialog, Result>(
                    candidates.ToArray(),
                    Application.Context.GetString(Resource.String.edit_action_application_title),
                    true,
                    Application.Context.GetString(Resource.String.req),
                    items);
            }

            /// <summary>
            /// A distinct nested result type lets RegisterOnViewResult route this dialog's outcome
            /// to its own handler; `new` hides the base Result name.
            /// </summary>
            public new class Result : AnonymousResult
            {
            }
        }

        public class ConfirmCloseDialog
            : OkCancelDialog
        {
            /// <summary>
            /// isNew picks the add or edit variants of the message and action text; the title is
            /// left empty.
            /// </summary>
            public static ConfirmCloseDialog Create(
                bool isNew)
            {
                return Create<ConfirmCloseDialog, Result>(
                    string.Empty,
                    Application.Context.GetString(isNew ? Resource.String.dialog_close_edit_alert_message_add : Resource.String.dialog_close_edit_alert_message_edit),
                    Application.Context.GetString(isNew ? Resource.String.dialog_close_edit_alert_action_add : Resource.String.dialog_close_edit_alert_action_edit));
            }

            public new class Result : AnonymousResult
            {
            }
        }

        /// <summary>
        /// One row of the property list. Subclasses supply which TaskEditProperties flag gates the
        /// row, the observable that renders it, and what a tap does. Initialize wires both the
        /// rendering and the tap handler, and Dispose tears them down.
        /// </summary>
        private abstract class PropertyView
            : IDisposable
        {
            /// <summary>
            /// Holds the current row's subscriptions; replacing its Disposable disposes the
            /// previous set, so calling Initialize again does not stack subscriptions.
            /// </summary>
            private readonly SerialDisposable _listener = new();

            protected abstract TaskEditProperties TargetProperty { get; }

            public OneLineListItem View { get; }

            protected PropertyView(OneLineListItem view)
            {
                View = view;
            }

            protected abstract IObservable<ViewProperty> GetProperty(
                TaskEditViewModel viewModel);

            protected abstract Task OnViewClickAsync(
                TaskEditViewModel viewModel,
                GarvivikFragmentBase fragment);

            /// <summary>
            /// A row whose flag is missing from AvailableProperties is set to Gone and gets no
            /// rendering subscription, but the tap handler is attached in both cases.
            /// </summary>
            public void Initialize(
                TaskEditViewModel viewModel,
                TaskEditFragment fragment)
            {
                var disposable = new CompositeDisposable();
                if (viewModel.AvailableProperties.HasFlag(TargetProperty)) {
                    View.Visibility = ViewStates.Visible;
                    GetProperty(viewModel).SubscribeWeakWithLogging(x => x.ApplyTo(View)).AddTo(disposable);
                } else {
                    View.Visibility = ViewStates.Gone;
                }

                View.ClickAsViewAction(fragment, () => OnViewClickAsync(viewModel, fragment)).AddTo(disposable);

                // Assigning here disposes whatever composite a prior Initialize left behind before
                // the new one takes over.
                _listener.Disposable = disposable;
            }

            public void Dispose()
            {
                // Disposes the current composite of subscriptions and tap handler; the fragment
                // calls this for every row when its view is destroyed.
                _listener.Dispose();
            }

            // ReSharper disable once MemberHidesStaticFromOuterClass
            public class Project
                : PropertyView
            {
                protected override TaskEditProperties TargetProperty => TaskEditProperties.Project;

                public Project(OneLineListItem view)
                    : base(view)
                {
                }

                protected override IObservable<ViewProperty> GetProperty(
                    TaskEditViewModel viewModel)
                {
                    // Renders the project with the calendar icon, its name, and its color
                    // converted for Android; this is the only row that passes a color, which
                    // ApplyTo shows as a tinted circle.
                    return viewModel.Project.Select(
                        project => new ViewProperty(
                            Resource.Drawable.ic_25_calendar,
                            project.Name,
                            project.Color.ToAndroidColor()));
                }

                protected override async Task OnViewClickAsync(
                    TaskEditViewModel viewModel,
                    GarvivikFragmentBase fragment)
                {
                    // If the view model refuses the change, its message is shown and no dialog
                    // opens.
                    var result = viewModel.CanChangeProject().DisplayMessageIfNeeded(fragment);
                    if (!result.IsSucceeded) {
                        return;
                    }

                    // The project list is loaded asynchronously, and the code switches back to the
                    // main thread before the dialog is created and shown.
                    var items = await viewModel.GetProjects();
                    await UIDispatcher.OnMainThread();

                    // The selection comes back through the ProjectSelectionDialog.Result handler
                    // in the constructor, where an index past the list means "create a new
                    // project".
                    await ProjectSelectionDialog.Create(items)
                                                .ShowAsync(fragment);
                }
            }

            // ReSharper disable once MemberHidesStaticFromOuterClass
            public class Label
                : PropertyView
            {
                protected override TaskEditProperties TargetProperty => TaskEditProperties.Label;

                public Label(OneLineListItem view)
                    : base(view)
                {
                }

                protected override IObservable<ViewProperty> GetProperty(
                    TaskEditViewModel viewModel)
                {
                    // With at least one label, the names are joined together with their colors.
                    // With none, the placeholder text is shown with isEmpty set, so ApplyTo uses
                    // the detail text color.
                    return viewModel.Labels.Select(
                        labels => labels.Any()
                                      ? new ViewProperty(
                                          Resource.Drawable.ic_25_label,
                                          labels.Select(x => (x.Name, x.Color))
                                                .JoinStringWithColor())
                                      : new ViewProperty(
                                          Resource.Drawable.ic_25_label,
                                          Application.Context.GetString(Resource.String.edit_label),
                                          isEmpty: true));
                }

                protected override async Task OnViewClickAsync(
                    TaskEditViewModel viewModel,
                    GarvivikFragmentBase fragment)
                {
                    // Without permission to change labels, the appeal dialog is shown instead; if
                    // the user accepts it, its result handler opens plan guidance.
                    if (!viewModel.CanChangeLabels()) {
                        await PremiumLabelAppealDialog.Create()
                                                      .ShowAsync(fragment);
                        return;
                    }

                    // The label list is loaded asynchronously, and the code switches back to the
                    // main thread before the selection dialog is shown.
                    var items = await viewModel.GetProjectLabels();
                    await UIDispatcher.OnMainThread();

                    await ProjectLabelSelectionDialog.Create(items)
                                                     .ShowAsync(fragment);
                }
            }

            // ReSharper disable once MemberHidesStaticFromOuterClass
            public class Reminder
                : PropertyView
            {
                protected override TaskEditProperties TargetProperty => TaskEditProperties.Reminder;

                public Reminder(OneLineListItem view)
                    : base(view)
                {
                }

                protected override IObservable<ViewProperty> GetProperty(
                    TaskEditViewModel viewModel)
                {
                    // CombineLatest first emits once all four sources have produced a value, and
                    // then again on each change to any of them. The summary uses both reminder
                    // lists together with the start, end and all-day state. When both lists are
                    // empty, the placeholder is shown instead.
                    return Observable.CombineLatest(
                        viewModel.StartReminders,
                        viewModel.EndReminders,
                        viewModel.DateTimes,
                        viewModel.IsAllday,
                        (startReminders, endReminders, dateTimes, isAllday) => startReminders.Any() || endReminders.Any()
                                                                                   ? new ViewProperty(
                                                                                       Resource.Drawable.ic_25_reminder,
                                                                                       ReminderHelper.ToTaskDetailString(
                                                                                           startReminders,
                                                                                           endReminders,
                                                                                           dateTimes.StartsAt,
                                                                                           dateTimes.EndsAt,
                                                                                           isAllday))
                                                                                   : new ViewProperty(
                                                                                       Resource.Drawable.ic_25_reminder,
                                                                                       Application.Context.GetString(Resource.String.edit_reminder),
                                                                                       isEmpty: true));
                }

                protected override Task OnViewClickAsync(
                    TaskEditViewModel viewModel,
                    GarvivikFragmentBase fragment)
                {
                    // The editor type chooses the screen: Both opens a double-selection activity,
                    // while Start or End opens a single-selection one with IsStartReminder set.
                    // The all-day flag chooses between the all-day and scheduled variants. For
                    // example, StartReminder with all-day off opens
                    // ScheduleReminderSingleSelectionActivity with the start reminders and
                    // IsStartReminder true. An enum value not listed opens nothing.
                    var result = viewModel.GetReminderEditorType().DisplayMessageIfNeeded(fragment);
                    if (!result.IsSucceeded) {
                        return Task.CompletedTask;
                    }

                    var type = result.Data;
                    var allday = viewModel.IsAllday.Value;
                    switch (type) {
                        case ReminderEditorType.Both:
                            // Both lists are handed over, and the matching double-selection result
                            // handler writes both back through ChangeReminders.
                            if (allday) {
                                fragment.StartActivityForResult<AlldayReminderDoubleSelectionActivity>(
                                    new AlldayReminderDoubleSelectionActivity.Args
                                    {
                                        StartReminderSelections = viewModel.StartReminders.Value,
                                        EndReminderSelections = viewModel.EndReminders.Value,
                                    });
                            } else {
                                fragment.StartActivityForResult<ScheduleReminderDoubleSelectionActivity>(
                                    new ScheduleReminderDoubleSelectionActivity.Args
                                    {
                                        StartReminderSelections = viewModel.StartReminders.Value,
                                        EndReminderSelections = viewModel.EndReminders.Value,
                                    });
                            }
                            break;
                        case ReminderEditorType.StartReminder:
                            // Only the start list is passed; IsStartReminder true makes the
                            // single-selection result handler call ChangeStartReminders.
                            if (allday) {
                                fragment.StartActivityForResult<AlldayReminderSingleSelectionActivity>(
                                    new AlldayReminderSingleSelectionActivity.Args
                                    {
                                        ReminderSelections = viewModel.StartReminders.Value,
                                        IsStartReminder = true,
                                    });
                            } else {
                                fragment.StartActivityForResult<ScheduleReminderSingleSelectionActivity>(
                                    new ScheduleReminderSingleSelectionActivity.Args
                                    {
                                        ReminderSelections = viewModel.StartReminders.Value,
                                        IsStartReminder = true,
                                    });
                            }
                            break;
                        case ReminderEditorType.EndReminder:
                            // Only the end list is passed; IsStartReminder false routes the result
                            // to ChangeEndReminders.
                            if (allday) {
                                fragment.StartActivityForResult<AlldayReminderSingleSelectionActivity>(
                                    new AlldayReminderSingleSelectionActivity.Args
                                    {
                                        ReminderSelections = viewModel.EndReminders.Value,
                                        IsStartReminder = false,
                                    });
                            } else {
                                fragment.StartActivityForResult<ScheduleReminderSingleSelectionActivity>(
                                    new ScheduleReminderSingleSelectionActivity.Args
                                    {
                                        ReminderSelections = viewModel.EndReminders.Value,
                                        IsStartReminder = false,
                                    });
                            }
                            break;
                    }

                    return Task.CompletedTask;
                }
            }

            // ReSharper disable once MemberHidesStaticFromOuterClass
            public class Routine
                : PropertyView
            {
                protected override TaskEditProperties TargetProperty => TaskEditProperties.Routine;

                public Routine(OneLineListItem view)
                    : base(view)
                {
                }

                protected override IObservable<ViewProperty> GetProperty(
                    TaskEditViewModel viewModel)
                {
                    // The routine is described only when it is non-null and IsEnabled is true; a
                    // null or disabled routine shows the placeholder.
                    return viewModel.Routine.Select(
                        routine =>
                            routine?.IsEnabled == true
                                ? new ViewProperty(
                                    Resource.Drawable.ic_25_routine_task,
                                    routine.ToDetailString())
                                : new ViewProperty(
                                    Resource.Drawable.ic_25_routine_task,
                                    Application.Context.GetString(Resource.String.edit_routine),
                                    isEmpty: true));
                }

                protected override Task OnViewClickAsync(
                    TaskEditViewModel viewModel,
                    GarvivikFragmentBase fragment)
                {
                    var result = viewModel.CanChangeRoutine().DisplayMessageIfNeeded(fragment);
                    if (!result.IsSucceeded) {
                        return Task.CompletedTask;
                    }

                    // The first date falls back to the end date when there is no start. The second
                    // date requires EndsAt to have a value, because .Value throws otherwise.
                    // Example: with no start and an end on day D, both dates are D.
                    var date1 = viewModel.DateTimes.Value.StartsAt?.Date ?? viewModel.DateTimes.Value.EndsAt!.Value.Date;
                    var date2 = viewModel.DateTimes.Value.EndsAt!.Value.Date;

                    var args = RoutineEditActivity.Args.Create(
                        date1,
                        viewModel.Routine.Value,
                        date2);

                    // The edited routine comes back through the RoutineEditResult handler, which
                    // passes it to ChangeRoutine.
                    fragment.StartActivityForResult<RoutineEditActivity>(args);
                    return Task.CompletedTask;
                }
            }

            // ReSharper disable once MemberHidesStaticFromOuterClass
            protected class ViewProperty
            {
                /// <summary>
                /// Holds what one row shows. It is built either from plain text or from a spannable
                /// text, and ApplyTo uses the spannable one whenever it is set.
                /// </summary>
                [DrawableRes]
                private int Icon { get; }

                private string Description { get; }

                // ReSharper disable once UnusedAutoPropertyAccessor.Local
                private SpannableString SpannableDescription { get; }

                private Color? Color { get; }

                private bool IsEmpty { get; }

                public ViewProperty(
                    [DrawableRes]
                    int icon,
                    string description,
                    Color? color = null,
                    bool isEmpty = false)
                {
                    Icon = icon;
                    Description = description;
                    Color = color;
                    IsEmpty = isEmpty;
                }

                public ViewProperty(
                    [DrawableRes]
                    int icon,
                    SpannableString description,
                    Color? color = null,
                    bool isEmpty = false)
                {
                    Icon = icon;
                    SpannableDescription = description;
                    Color = color;
                    IsEmpty = isEmpty;
                }

                public void ApplyTo(OneLineListItem view)
                {
                    view.IconTintList = KnownColors.LightBlack.ToColorStateList();
                    view.SetIconResource(Icon);
                    // Rows flagged as empty show their placeholder in detail_text_color, while
                    // filled rows use text_color.
                    view.SetTitleColor(new Color(ContextCompat.GetColor(view.Context, IsEmpty ? Resource.Color.detail_text_color : Resource.Color.text_color)));
                    // The plain constructor leaves SpannableDescription null, so this branch shows
                    // Description, with null turned into an empty string.
                    if (SpannableDescription == null) {
                        view.Title = Description ?? "";
                    } else {
                        view.SetTitle(SpannableDescription);
                    }

                    // Only a row built with a color gets the color circle drawable, tinted with
                    // that color.
                    if (Color.HasValue) {
                        view.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(Resource.Drawable.ic_colorcircle, 0, 0, 0);
                        view.TitleCompoundDrawableTintList = ColorStateList.ValueOf(Color.Value);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Filled in the view-created handler, initialized in SetupView, and disposed and emptied
        /// when the view is destroyed.
        /// </summary>
        private readonly List<PropertyView> _propertyViews = new();

        /// <summary>
        /// Null until the view is created; the image-selection handler returns early while it is
        /// still null.
        /// </summary>
        private EditViewAttachmentAdapter<TaskEditViewModel>? _attachmentAdapter;

        /// <summary>
        ///     インスタンスを初期化します。
        /// </summary>
        public TaskEditFragment()
        {
            // Setting HasOptionsMenu makes the host call OnCreateOptionsMenu, which adds the
            // attach and send actions that RegisterMenuAction handles.
            OnCreateAsObservable.SubscribeWeakWithLogging(_ =>
                                    {
                                        HasOptionsMenu = true;
                                    })
                                .AddTo(LifetimeCleanable);

            OnViewCreatedAsObservable.SubscribeWeakWithLogging(_ =>
                                     {
                                         OnViewCreated();
                                     })
                                     .AddTo(LifetimeCleanable);

            // Each row's subscriptions are disposed and the list is emptied, so the next view
            // creation builds fresh rows.
            OnDestroyViewAsObservable.SubscribeWeakWithLogging(_ =>
                                     {
                                         foreach (var view in _propertyViews) {
                                             view.Dispose();
                                         }
                                         _propertyViews.Clear();
                                     })
                                     .AddTo(LifetimeCleanable);

            // New images are added after expanding the detail area if it is collapsed, so that the
            // attachment list can be seen.
            ImageSelectionDialog.RegisterResultAction(this, async files =>
            {
                if (_attachmentAdapter == null) {
                    return;
                }

                if (ViewModel.ShowDetail != null) {
                    ViewModel.ShowDetail.Value = true;
                }

                ViewModel.AddAttachmentFiles(files);

                // 添付ファイルが追加されると見えないとこに行くので、一応位置調整する
                var attachmentsRecyclerView = View.FindById<RecyclerView>(Resource.Id.addition_attachments_recycler_view);
                // The condition is true when the attachment list starts below the visible area,
                // i.e. Top − Height > ScrollY. Example: Top 1500, Height 800, ScrollY 500 gives
                // 700 > 500, so the action smoothly scrolls to the list's Bottom.
                AttachmentFileHelper.NotifyAfterAttached(this, View.FindById<NestedScrollView>(Resource.Id.scroll_root), _attachmentAdapter, scroll => attachmentsRecyclerView.Top - scroll.Height > scroll.ScrollY, scroll => { scroll.SmoothScrollTo(0, attachmentsRecyclerView.Bottom); });
            });

            // Confirming the discard closes the activity as canceled, without saving.
            this.RegisterOnViewResult<ConfirmCloseDialog.Result>(
                result =>
                {
                    if (result.IsCanceled) {
                        return;
                    }

                    CloseCore(true, null);
                });

            this.RegisterOnViewResult<ProjectSelectionDialog.Result>(
                async result =>
                {
                    if (result.IsCanceled) {
                        return;
                    }

                    // An index equal to or past the count selects the extra entry after the
                    // projects. Example: with three projects, index 3 takes this creation path,
                    // and any lower index picks a project directly.
                    if (result.SelectedIndex >= result.Parameter.Count) {
                        if (!ViewModel.CanCreateProject()) {
                            // プロジェクト作成権限がない→アピールダイアログ→プラン案内
                            await PremiumListRestrictionAppealDialog.Create()
                                                                    .ShowAsync(this);
                            return;
                        }

                        // The creation dialog is seeded with a selected color and the colors
                        // already in use, loaded asynchronously before returning to the main
                        // thread.
                        var (selectedColor, usedColors) = await ViewModel.GetProjectSelectedAndUsedColorsAsync();
                        await UIDispatcher.OnMainThread();

                        await ProjectCreationDialog.Create(selectedColor, usedColors)
                                                   .ShowAsync(this);
                        return;
                    }

                    // Applies the chosen project and shows the view model's message if there is
                    // one.
                    var logicResult = ViewModel.ChangeProject(result.Parameter[result.SelectedIndex]);
                    logicResult.DisplayMessageIfNeeded(this);
                });

            this.RegisterOnViewResult<PremiumListRestrictionAppealDialog.Result>(
                result =>
                {
                    if (result.IsCanceled)
                    {
                        return;
                    }

                    this.StartActivityIfAttached<PlanGuidanceActivity>(new PlanGuidanceActivity.Args());
                });

            // Canceling creation reopens the project list so the user can still pick one;
            // otherwise the project is created with the given name (empty if null) and color.
            this.RegisterOnViewResult<ProjectCreationDialog.Result>(
                async result =>
                {
                    if (result.IsCanceled) {
                        var items = await ViewModel.GetProjects();
                        await UIDispatcher.OnMainThread();

                        await ProjectSelectionDialog.Create(items)
                                                    .ShowAsync(this);
                    }
                    else {
                        await ViewModel.CreateAndChangeProject(result.Name ?? "", result.SelectedColor);
                    }
                });

            this.RegisterOnViewResult<ProjectLabelSelectionDialog.Result>(
                async result =>
                {
                    // Accepted maps each selected index to its label and applies the whole set;
                    // CreateNew opens label creation; any other state does nothing.
                    switch (result.State) {
                        case DescriptableMultipleChoiceItemsDialog.ResultState.Accepted:
                            ViewModel.ChangeLabels(
                                result.SelectedIndices.Select(x => result.Parameter[x])
                                      .ToArray());
                            break;
                        case DescriptableMultipleChoiceItemsDialog.ResultState.CreateNew:
                            var (selectedColor, usedColors) = await ViewModel.GetProjectLabelSelectedAndUsedColorsAsync();
                            await UIDispatcher.OnMainThread();

                            await ProjectLabelCreationDialog.Create(selectedColor, usedColors)
                                                            .ShowAsync(this);
                            break;
                    }
                });

            this.RegisterOnViewResult<ProjectLabelCreationDialog.Result>(
                async result =>
                {
                    // Stays null when creation is canceled, so the reopened label list gets no new
                    // id.
                    ClientProjectGlobalLabelDefinitionId? newLabelId = null;
                    if (!result.IsCanceled) {
                        var logicResult = await ViewModel.CreateLabel(result.Name ?? "", result.SelectedColor);
                        await UIDispatcher.OnMainThread();

                        logicResult.DisplayMessageIfNeeded(this);

                        // On a failed creation the message is shown and the selection list is not
                        // reopened.
                        if (!logicResult.IsSucceeded)
                        {
                            return;
                        }

                        newLabelId = logicResult.Data;
                    }

                    // The label list is reopened in both the success and cancel cases, and the id
                    // of a just-created label is passed along.
                    var items = await ViewModel.GetProjectLabels(newLabelId);
                    await UIDispatcher.OnMainThread();

                    await ProjectLabelSelectionDialog.Create(items)
                                                     .ShowAsync(this);
                });

            this.RegisterOnViewResult<ImageDetailResult>(
                result =>
                {
                    // Only a delete request changes anything; other results from image detail are
                    // ignored.
                    if (!result.IsDelete) {
                        return;
                    }

                    ViewModel.RemoveAttachmentFile(result.DeleteTargetFile);
                });

            this.RegisterOnViewResult<SelectionSaveDialog.Result>(
                async result =>
                {
                    if (result.IsCanceled)
                    {
                        return;
                    }

                    // Parameter is the candidates array given to SelectionSaveDialog.Create, so
                    // the index picks the scope the user chose.
                    var scope = result.Parameter[result.SelectedIndex];
                    var saveResult = await ViewModel.SaveWithScopeAsync(scope);
                    await UIDispatcher.OnMainThread();

                    saveResult.DisplayMessageIfNeeded(this);

                    if (!saveResult.IsSucceeded)
                    {
                        return;
                    }

                    // After a successful scoped save the activity closes as saved, carrying the
                    // save message.
                    CloseCore(false, saveResult.Message);
                });

            this.RegisterOnViewResult<PremiumLabelAppealDialog.Result>(
                result =>
                {
                    if (result.IsCanceled)
                    {
                        return;
                    }

                    this.StartActivityIfAttached<PlanGuidanceActivity>(new PlanGuidanceActivity.Args());
                });

            this.RegisterOnViewResult<AccountImageAppealDialog.Result>(
                result =>
                {
                    if (result.IsCanceled)
                    {
                        return;
                    }

                    this.StartActivityIfAttached<AccountCreationActivity>(new AccountCreationActivity.Args());
                });

            // The double-selection result replaces both reminder lists in one call; a canceled
            // activity changes nothing.
            this.RegisterOnViewResult<ScheduleReminderDoubleSelectionActivity.Result>(
                async result =>
                {
                    if (result.Result == Result.Canceled) {
                        return;
                    }

                    var changeResult = ViewModel.ChangeReminders(result.StartReminderSelections, result.EndReminderSelections);
                    await UIDispatcher.OnMainThread();
                    changeResult.DisplayMessageIfNeeded(this);
                });

            this.RegisterOnViewResult<ScheduleReminderSingleSelectionActivity.Result>(
                async result =>
                {
                    if (result.Result == Result.Canceled) {
                        return;
                    }

                    // IsStartReminder, echoed back from the launch arguments, decides which list
                    // the selections replace.
                    var changeResult = result.IsStartReminder
                                           ? ViewModel.ChangeStartReminders(result.ReminderSelections)
                                           : ViewModel.ChangeEndReminders(result.ReminderSelections);
                    await UIDispatcher.OnMainThread();

                    changeResult.DisplayMessageIfNeeded(this);
                });

            this.RegisterOnViewResult<AlldayReminderDoubleSelectionActivity.Result>(
                async result =>
                {
                    if (result.Result == Result.Canceled) {
                        return;
                    }

                    // Same handling as the scheduled double selection: both lists are replaced
                    // unless the activity was canceled.
                    var changeResult = ViewModel.ChangeReminders(result.StartReminderSelections, result.EndReminderSelections);
                    await UIDispatcher.OnMainThread();
                    changeResult.DisplayMessageIfNeeded(this);
                });

            this.RegisterOnViewResult<AlldayReminderSingleSelectionActivity.Result>(
                async result =>
                {
                    if (result.Result == Result.Canceled) {
                        return;
                    }

                    // Same routing as the scheduled single selection, driven by the echoed
                    // IsStartReminder.
                    var changeResult = result.IsStartReminder
                                           ? ViewModel.ChangeStartReminders(result.ReminderSelections)
                                           : ViewModel.ChangeEndReminders(result.ReminderSelections);
                    await UIDispatcher.OnMainThread();

                    changeResult.DisplayMessageIfNeeded(this);
                });

            RegisterMenuAction(
                Resource.Id.attachButton,
                async _ =>
                {
                    // Users who need the account appeal get that dialog instead of the image
                    // picker; accepting it opens account creation.
                    if (AccountImageAppealDialog.NeedsAppealFor(GarvivikApplication.Current.UserContext))
                    {
                        await AccountImageAppealDialog.Create()
                                                      .ShowAsync(this);
                    }
                    else
                    {
                        await ImageSelectionDialog.Create()
                                                  .ShowAsync(this);
                    }
                });

            this.RegisterOnViewResult<RoutineEditActivity.RoutineEditResult>(
                x =>
                {
                    // Applies the returned routine parameters, and the view model's message is
                    // shown if the change is rejected.
                    var result = ViewModel.ChangeRoutine(x.RoutineParameters);
                    result.DisplayMessageIfNeeded(this);
                });

            this.RegisterOnViewResult<DateTimePickerActivity.DateTimePickerResult>(
                result =>
                {
                    // The expand animation is reset before the cancel check, so the date area is
                    // restored whether or not the picker was canceled.
                    result.ResetAnimation(
                        View.FindById(Resource.Id.date_time_detail_editor_container),
                        View.FindById(Resource.Id.show_detail_filter_layout));

                    if (result.IsCanceled) {
                        return;
                    }

                    // An undefined choice clears both ends and sets all-day to true; otherwise the
                    // picked all-day flag, start and due are applied together.
                    var changeResult = result.IsUndefined
                                           ? ViewModel.ChangeDateTimes(true, new TaskTerm(null, null))
                                           : ViewModel.ChangeDateTimes(result.IsAllday, new TaskTerm(result.Start, result.Due));
                    changeResult.DisplayMessageIfNeeded(this);
                });

            RegisterMenuAction(
                Resource.Id.sendButton,
                async _ =>
                {
                    // RequestSave checks the input first; on failure its message is shown and
                    // nothing is saved.
                    var saveResult = ViewModel.RequestSave()
                                              .DisplayMessageIfNeeded(this);

                    if (!saveResult.IsSucceeded)
                    {
                        return;
                    }

                    // A SimpleTaskSave is executed right away. A SelectableTaskSave first asks for
                    // a scope through SelectionSaveDialog, and its result handler then finishes
                    // the save. Any other data type does nothing.
                    switch (saveResult.Data) {
                        case SimpleTaskSave simpleTaskSave:
                        {
                            var result = await simpleTaskSave.Execute();
                            await UIDispatcher.OnMainThread();
                            result.DisplayMessageIfNeeded(this);

                            if (!result.IsSucceeded)
                            {
                                return;
                            }

                            // A successful save closes as not canceled, and the result message
                            // goes back to the parent.
                            CloseCore(false, result.Message);
                            break;
                        }

                        case SelectableTaskSave selectableTaskSave:
                            // The dialog receives only the scopes of the selectable entries, in
                            // their order.
                            await SelectionSaveDialog
                                .Create(selectableTaskSave.Select(y => y.Scope)
                                                          .ToArray())
                                .ShowAsync(this);
                            break;
                    }
                });
        }

        protected override TaskEditViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new(lifecycle);
        }

        protected override void InitializeViewModel(
            TaskEditViewModel viewModel,
            Args args)
        {
            // Initialization runs fire-and-forget; a null args or null Data throws
            // ArgumentNullException before it starts.
            viewModel.InitializeAsync(args?.Data ?? throw new ArgumentNullException(nameof(args.Data)))
                     .Forget();
        }

        protected override string ResolveStringResource(int stringResourceId)
        {
            return Application.Context.GetString(stringResourceId);
        }

        protected override bool RequireReloadOnResumed => false;

        protected override int LayoutResource => Resource.Layout.fragment_task_edit;

        protected override bool RequireApplicationStarted => true;

        /// <summary>
        /// Runs when the view is created; it returns early if the fragment is no longer attached,
        /// leaving the rows unbuilt.
        /// </summary>
        private void OnViewCreated()
        {
            if (!this.IsAttached())
            {
                return;
            }

            // The adapter reads AttachmentFiles.Value each time it binds, so it sees the list's
            // current contents.
            _attachmentAdapter = new(ViewLifecycleOwner, ViewModel, vm => vm.AttachmentFiles.Value);
            _attachmentAdapter.SetupWithRecyclerView(View.FindById<RecyclerView>(Resource.Id.addition_attachments_recycler_view));
            // Tapping an attachment opens image detail at that index, with deletion allowed; a
            // delete comes back through the ImageDetailResult handler.
            _attachmentAdapter.AttachmentFileSelected.SubscribeAsViewAction(this, x => new ImageDetailActivity.Args(ViewModel.AttachmentFiles.Value, x.Index, true).ShowActivity(this, x.ImageView)).AddTo(ViewCleanable);

            // Cleared before rebuilding so rows from an earlier view are not kept alongside the
            // new ones.
            _propertyViews.Clear();

            var rootLayout = View.FindById<LinearLayout>(Resource.Id.property_editor_container);
            // Each generator wraps a new OneLineListItem that is added to the container in list
            // order.
            foreach (var generator in _propertyViewGenerators) {
                var propertyView = new OneLineListItem(RequireContext());
                rootLayout.AddView(propertyView);
                _propertyViews.Add(generator(propertyView));
            }

            // Each tap flips the flag; when the observable is null, Let is skipped and nothing
            // changes.
            View.FindById(Resource.Id.completed_switch_container)
                .ClickAsViewAction(this, () => ViewModel.HasFinished?.Let(x => x.Value = !x.Value));
            View.FindById(Resource.Id.starred_switch_container)
                .ClickAsViewAction(
                    this,
                    () => ViewModel.IsStarred?.Let(x => x.Value = !x.Value));
            View.FindById<SwitchCompat>(Resource.Id.allday_switch)
                .CheckedChange += (_, e) =>
                                  {
                                      // SetupView also sets Checked from IsAllday, which raises
                                      // this event; when the values already match, the handler
                                      // returns instead of calling ChangeIsAllday again.
                                      if (e.IsChecked == ViewModel.IsAllday?.Value) {
                                          return;
                                      }

                                      ViewModel.ChangeIsAllday(e.IsChecked);
                                  };

            var title = View.FindById<EditText>(Resource.Id.add_task_title);
            // Seeds the current focus state and then mirrors every focus change into the view
            // model.
            ViewModel.HasTitleFocused.Value = title.HasFocus;
            title.FocusChange += (_, e) => ViewModel.HasTitleFocused.Value = e.HasFocus;

            var rangedDate = View.FindById<RangedDate>(Resource.Id.add_task_ranged_date);
            // SetupView later overwrites this value based on FromCalendar.
            rangedDate.HideEndsAtOnSameValue = true;
            // A tap on the control as a whole edits the start date, and each date or time part
            // opens the picker on its own target.
            rangedDate.ClickAsViewAction(this, () => ShowDateTimePicker(DateTimeEditor.EditTarget.StartDate));
            rangedDate.StartsAtDateClick += delegate { ShowDateTimePicker(DateTimeEditor.EditTarget.StartDate); };
            rangedDate.StartsAtTimeClick += delegate { ShowDateTimePicker(DateTimeEditor.EditTarget.StartHours); };
            rangedDate.EndsAtDateClick += delegate { ShowDateTimePicker(DateTimeEditor.EditTarget.EndDate); };
            rangedDate.EndsAtTimeClick += delegate { ShowDateTimePicker(DateTimeEditor.EditTarget.EndHours); };
        }

        /// <summary>
        /// Does nothing until both DateTimes and IsAllday exist. With both ends unset the picker
        /// opens in undefined mode. Otherwise a missing end borrows the other one: with no start
        /// and an end at 10:00, the picker gets 10:00 for both.
        /// </summary>
        private void ShowDateTimePicker(DateTimeEditor.EditTarget target)
        {
            if (ViewModel.DateTimes == null) {
                return;
            }

            if (ViewModel.IsAllday == null) {
                return;
            }

            var now = GarvivikApplication.Current.Clock.Now().UserDateTime;
            var isUndefined = ViewModel.DateTimes.Value.StartsAt == null && ViewModel.DateTimes.Value.EndsAt == null;
            var canChooseUndefined = ViewModel.CanChooseUndefined;

            var args = isUndefined
                           ? DateTimePickerActivity.Args.CreateUndefined(canChooseUndefined)
                           : DateTimePickerActivity.Args.CreateDefined(
                               isAllday: ViewModel.IsAllday.Value,
                               startsAt: ViewModel.DateTimes.Value.StartsAt ?? ViewModel.DateTimes.Value.EndsAt ?? now,
                               endsAt: ViewModel.DateTimes.Value.EndsAt ?? ViewModel.DateTimes.Value.StartsAt ?? now,
                               target: target,
                               canChooseUndefined: canChooseUndefined);

            // The current scroll offset is passed so the animation can start from the date area's
            // on-screen position.
            args.StartActivityWithAnimation(
                this,
                Resource.Id.date_time_detail_editor_container,
                View.FindById<NestedScrollView>(Resource.Id.scroll_root).ScrollY);
        }

        protected override void SetupView(TaskEditViewModel viewModel, View view)
        {
            // Each CanSave change invalidates the menu, so OnCreateOptionsMenu runs again and
            // updates the send button's enabled state.
            viewModel.CanSave.SubscribeWeakWithLogging(_ => { Activity?.InvalidateOptionsMenu(); }).AddTo(SetupViewCleanable);

            viewModel.HasFinished.SubscribeWeakWithLogging(x => { View.FindById<ImageView>(Resource.Id.completed_button).SetImageResource(x ? Resource.Drawable.btn_switch_on : Resource.Drawable.btn_switch_off); })
                     .AddTo(SetupViewCleanable);
            viewModel.IsStarred.SubscribeWeakWithLogging(
                         x =>
                         {
                             var imageView = View.FindById<ImageView>(Resource.Id.starred_button);
                             imageView.SetImageResource(x ? Resource.Drawable.ic_45_star_on : Resource.Drawable.ic_45_star_off);
                             imageView.ImageTintList = x ? null : _starTint;
                         })
                     .AddTo(SetupViewCleanable);

            var rangedDate = View.FindById<RangedDate>(Resource.Id.add_task_ranged_date);
            // Outside the calendar the end is hidden when it equals the start; from the calendar
            // it stays visible.
            rangedDate.HideEndsAtOnSameValue = !ViewModel.FromCalendar;
            // The date control and its separator are shown only when the Date property is
            // available.
            View.FindById(Resource.Id.separator_2).Visibility = rangedDate.Visibility = viewModel.AvailableProperties.HasFlag(TaskEditProperties.Date).ToViewState();
            viewModel.DateTimes.SubscribeWeakWithLogging(x =>
                     {
                         rangedDate.StartsAt = x.StartsAt;
                         rangedDate.EndsAt = x.EndsAt;
                     })
                     .AddTo(SetupViewCleanable);

            viewModel.IsAllday
                     .SubscribeWeakWithLogging(
                         x =>
                         {
                             View.FindById<RangedDate>(Resource.Id.add_task_ranged_date).IsAllday = x;
                             View.FindById<SwitchCompat>(Resource.Id.allday_switch).Checked = x;
                             View.FindById<TextView>(Resource.Id.allday_switch_label).Text = x ? GetString(Resource.String.calendar_all_day_label) : GetString(Resource.String.label_normal_time);
                         })
                     .AddTo(SetupViewCleanable);

            viewModel.Project.SubscribeWeakWithLogging(
                         x =>
                         {
                             // The completed switch is tinted with the current project's color.
                             View.FindById<ImageView>(Resource.Id.completed_button).ImageTintList = x.Color.ToColorStateList();
                         })
                     .AddTo(SetupViewCleanable);

            // Rows are wired here because the view model is available at this point, after the
            // view-created handler has built them.
            foreach (var propertyView in _propertyViews) {
                propertyView.Initialize(viewModel, this);
            }

            viewModel.AttachmentFiles.SubscribeWeakWithLogging(
                         x =>
                         {
                             _attachmentAdapter?.NotifyDataSetChanged();
                             // The separator takes the same visibility as the attachment list, so
                             // it hides together with an empty list.
                             View.FindById<View>(Resource.Id.addition_attachments_separator).Visibility = View.FindById<RecyclerView>(Resource.Id.addition_attachments_recycler_view).Visibility;
                         })
                     .AddTo(SetupViewCleanable);

            var title = View.FindById<EditText>(Resource.Id.add_task_title);
            // The requested focus is applied once. TitleFocus is posted so it runs after layout,
            // puts the cursor at the end of the title, and shows the keyboard. ClearFocus hides
            // the keyboard if a window has focus. An unknown value throws.
            switch (viewModel.FocusOperation) {
                case CalendarItemCreationFocusOperation.TitleFocus:
                {
                    title.Post(
                        () =>
                        {
                            if (!this.IsAttached())
                            {
                                return;
                            }

                            title.SetSelection(title.Text?.Length ?? 0);
                            title.RequestFocus();
                            InputMethodManager.FromContext(RequireContext())
                                              .ShowSoftInput(title, ShowFlags.Implicit);
                        });
                    break;
                }
                case CalendarItemCreationFocusOperation.ClearFocus:
                {
                    // This return leaves SetupView entirely, so the focus acknowledgement, the
                    // detail setup and the text bindings below are not done for a detached
                    // fragment.
                    if (!this.IsAttached())
                    {
                        return;
                    }

                    var window = Activity?.CurrentFocus?.WindowToken;
                    if (window != null) {
                        InputMethodManager.FromContext(RequireContext())
                                          .HideSoftInputFromWindow(window, HideSoftInputFlags.None);
                    }

                    title.ClearFocus();
                    break;
                }
                case CalendarItemCreationFocusOperation.Nothing:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Tells the view model the focus request has been handled.
            viewModel.NotifyFocusApplied();

            var showDetailFilter = View.FindById<LayoutNotificationFrameLayout>(Resource.Id.show_detail_filter_layout);
            // With details shown, the overlay is removed at once. Otherwise the overlay stays, and
            // its layout updates position it and wire the expander.
            if (viewModel.ShowDetail.Value) {
                ApplyShowDetail(true);
            } else {
                ApplyShowDetail(false);

                showDetailFilter.CurrentRect
                                .SubscribeWeakWithLogging(
                                    x =>
                                    {
                                        // 表示状態変更時に毎回呼ばれるが、頻度としてはspinner相当なため問題としない

                                        //　これを行わないと、見えない部分に隙間ができてしまう
                                        var property = _propertyViews.OfType<PropertyView.Project>()
                                                                     .FirstOrDefault();
                                        // Without a Project row there is nothing to anchor to, so
                                        // the overlay is hidden.
                                        if (property == null) {
                                            showDetailFilter.Visibility = ViewStates.Gone;
                                            return;
                                        }

                                        // The top margin is set only while it is still 0, to the
                                        // Project row's height. Example: a 120 px row gives a 120
                                        // px margin, followed by a posted relayout, so the project
                                        // row stays uncovered.
                                        var lp = (FrameLayout.LayoutParams)showDetailFilter.LayoutParameters!;
                                        if (lp.TopMargin == 0) {
                                            lp.TopMargin = property.View.Height;
                                            showDetailFilter.Post(() => { showDetailFilter.RequestLayout(); });
                                        }

                                        foreach (var view in showDetailFilter.EnumerateChildren()) {
                                            view.Visibility = ViewStates.Visible;
                                        }

                                        // The expander hides the keyboard if something has focus
                                        // and sets ShowDetail; the subscription below reacts to
                                        // that.
                                        View.FindById(Resource.Id.add_task_detail_expander)
                                            .ClickAsViewAction(
                                                this,
                                                () =>
                                                {
                                                    if (!this.IsAttached())
                                                    {
                                                        return;
                                                    }

                                                    var window = Activity?.CurrentFocus;
                                                    if (window != null) {
                                                        InputMethodManager.FromContext(RequireContext())
                                                                          .HideSoftInputFromWindow(window.WindowToken, HideSoftInputFlags.None);
                                                    }

                                                    ViewModel.ShowDetail.Value = true;
                                                });

                                        // Waits for the first true ShowDetail and then expands;
                                        // the subscription ends after that single value.
                                        ViewModel.ShowDetail.FirstAsync(showDetail => showDetail)
                                                 .SubscribeWeakWithLogging(
                                                     _ =>
                                                     {
                                                         ApplyShowDetail(true);
                                                     })
                                                 .AddTo(SetupViewCleanable);
                                    })
                                .AddTo(SetupViewCleanable);
            }

            // Title, place and memo stay two-way bound to the view model, so typing updates it and
            // model changes update the fields.
            View.FindById<EditText>(Resource.Id.add_task_title)
                .BindTwoWay(viewModel.Title)
                .AddTo(SetupViewCleanable);
            View.FindById<EditText>(Resource.Id.add_task_place)
                .BindTwoWay(viewModel.Location)
                .AddTo(SetupViewCleanable);
            View.FindById<EditText>(Resource.Id.add_task_memo)
                .BindTwoWay(viewModel.Comment)
                .AddTo(SetupViewCleanable);
        }

        /// <summary>
        /// Adds the send menu; the send button starts disabled when CanSave is null or false.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.send_menu, menu);
            menu.SetActionViewItemSelected(this);

            var button = menu.FindItem(Resource.Id.sendButton)
                           ?.ActionView?.FindViewById(Android.Resource.Id.Button1);
            if (button != null) {
                button.Enabled = ViewModel.CanSave?.Value ?? false;
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// When there are unsaved changes, a confirmation is asked for, worded for adding or
        /// editing; a clean editor closes as canceled at once.
        /// </summary>
        public async Task CloseWithDataCheckAsync()
        {
            if (ViewModel.IsDirty) {
                await ConfirmCloseDialog.Create(!ViewModel.IsEdit)
                                        .ShowAsync(this);
            } else {
                CloseCore(true, null);
            }
        }

        /// <summary>
        ///     Activityを終了します。
        /// </summary>
        private void CloseCore(bool isCanceled, string? message)
        {
            // The keyboard is hidden first so it does not stay up after the activity finishes.
            this.HideKeyboard();

            // Only the start date is reported back; it is null when the task has no start.
            var selectedDate = ViewModel.DateTimes?.Value.StartsAt?.Date;
            // The parent type chooses the result type. Canceled closes send Result.Canceled and
            // saves send Result.Ok with the date and message. If the activity is gone, nothing is
            // set or finished.
            switch (TypedArguments.ParentType) {
                case ParentType.TaskEditActivity:
                    if (isCanceled)
                    {
                        Activity?.SetResult(Result.Canceled, TaskEditResult.Cancel().ToIntent());
                    }
                    else
                    {
                        Activity?.SetResult(Result.Ok, TaskEditResult.Save(selectedDate, message).ToIntent());
                    }
                    Activity?.Finish();
                    break;
                case ParentType.CalendarItemCreationActivity:
                    if (isCanceled) {
                        Activity?.SetResult(Result.Canceled, CalendarItemCreationResult.Cancel().ToIntent());
                    }
                    else {
                        Activity?.SetResult(Result.Ok, CalendarItemCreationResult.Save(selectedDate, message).ToIntent());
                    }
                    Activity?.Finish();
                    break;
            }
        }

        /// <summary>
        ///     「詳細」の表示状態を適用します。
        /// </summary>
        private void ApplyShowDetail(bool showDetail)
        {
            // Does nothing once the fragment is detached.
            if (!this.IsAttached())
            {
                return;
            }

            // The overlay covers the detail area only while details are collapsed, and scrolling
            // is enabled only while they are shown.
            View.FindById<LayoutNotificationFrameLayout>(Resource.Id.show_detail_filter_layout)
                .Visibility = !showDetail ? ViewStates.Visible : ViewStates.Gone;

            View.FindById<LockableNestedScrollView>(Resource.Id.scroll_root).ScrollingEnabled = showDetail;

            var title = View.FindById<EditText>(Resource.Id.add_task_title);
            var location = View.FindById<EditText>(Resource.Id.add_task_place);
            var memo = View.FindById<EditText>(Resource.Id.add_task_memo);

            // While collapsed, the title's keyboard action is Done and place and memo can neither
            // be focused nor edited; once expanded, Next moves on to them.
            title.ImeOptions = showDetail ? ImeAction.Next : ImeAction.Done;
            location.Focusable = location.Enabled = location.FocusableInTouchMode = showDetail;
            memo.Focusable = memo.Enabled = memo.FocusableInTouchMode = showDetail;

            // キーボードのActionボタン名を再評価させるため
            InputMethodManager.FromContext(RequireContext()).RestartInput(title);
        }

        /// <summary>
        /// Explicit implementation so the creation interface can read the typed view model.
        /// </summary>
        ICalendarItemCreationTargetViewModel ICalendarItemCreationFragment.ViewModel => ViewModel;
    }
}
