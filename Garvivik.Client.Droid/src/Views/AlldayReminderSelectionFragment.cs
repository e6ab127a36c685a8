/*
 * Shows all-day reminder selections as checkbox rows followed by one "add new" row, backed by
 * AlldayReminderSelectionViewModel. Each time a view is created, the constructor's subscription
 * builds the adapter and wires its two streams. Checking a row updates the view model and raises
 * Updated. Tapping the add row opens the creation activity, or pushes a critical notification when
 * the view model allows no further selection. A result from that activity adds the chosen margin
 * as selected and reloads the view model, which was first filled from the Args selections.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Views;
using MessagePack;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Reminder;
using Garvivik.Client.Droid.Views.Controls;

namespace Garvivik.Client.Droid.Views
{
    public class AlldayReminderSelectionFragment : ViewModelFragmentBase<AlldayReminderSelectionFragment.Args, AlldayReminderSelectionViewModel>
    {
        private Adapter _adapter;
        /// <summary>
        /// Raised after each checkbox change the adapter accepts; exposed only through Updated, so
        /// outside code can observe it but not push into it.
        /// </summary>
        private readonly Subject<Unit> _updated = new Subject<Unit>();

        public IObservable<Unit> Updated => _updated.AsObservable();

        public AlldayReminderSelectionFragment()
        {
            OnViewCreatedAsObservable.SubscribeWeakWithLogging(x =>
            {
                // When detached, nothing is wired and _adapter stays null, which is why SetupView
                // uses a null-conditional call.
                if (!this.IsAttached()) return;

                // A new adapter is built for every created view. Its subscriptions go to
                // ViewCleanable so they end with that view, while the outer subscription lives on
                // LifetimeCleanable.
                _adapter = new Adapter(ViewLifecycleOwner, ViewModel);
                var recyclerView = x.View.FindById<RecyclerView>(Resource.Id.recycler_view);
                recyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));
                recyclerView.SetAdapter(_adapter);

                _adapter.AddNewSelected.SubscribeWeakWithLogging(_ =>
                {
                    // The limit is checked before the creation activity is started, so the user is
                    // not sent to create a reminder that could not be selected; the request code
                    // passed is 0.
                    if (ViewModel.CanMakeReminderSelected())
                    {
                        this.StartActivityForResultIfAttached<AlldayReminderCreationActivity>(new AlldayReminderCreationActivity.Args(), 0);
                    }
                    else
                    {
                        GarvivikApplication.Current.GarvivikNotification.PushCritical(Android.App.Application.Context.GetString(Resource.String.reminder_selection_upper_limit_message));
                    }
                }).AddTo(ViewCleanable);

                _adapter.Clicked.SubscribeWeakWithLogging(_ =>
                {
                    _updated.OnNext(Unit.Default);
                }).AddTo(ViewCleanable);
            }).AddTo(LifetimeCleanable);

            // Registered once in the constructor rather than per view. Cancelled results and
            // results without a margin are ignored; otherwise the margin is added already selected
            // and the view model is reloaded.
            this.RegisterOnViewResult<AlldayReminderCreationActivity.Result>(async x =>
            {
                if (x.Result == Result.Canceled) return;
                if (!x.MarginMinutes.HasValue) return;

                ViewModel.AddOrUpdate(x.MarginMinutes.Value, true);

                await ViewModel.ReloadAsync();
            });
        }

        protected override AlldayReminderSelectionViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new AlldayReminderSelectionViewModel(lifecycle);
        }

        protected override void InitializeViewModel(AlldayReminderSelectionViewModel viewModel, Args args)
        {
            // Initialization is started but not awaited, so this method returns before the
            // selections are loaded.
            viewModel.InitializeAsync(args.ReminderSelections).Forget();
        }

        protected override void SetupView(AlldayReminderSelectionViewModel viewModel, View view)
        {
            _adapter?.NotifyDataSetChanged();
        }

        protected override bool RequireApplicationStarted => false;
        protected override int LayoutResource => Resource.Layout.fragment_simple_recycler_view;

        public class Args : FragmentArgs<AlldayReminderSelectionFragment>
        {
            /// <summary>
            /// MessagePack key index used when the arguments are serialized.
            /// </summary>
            [Key(0)]
            public IReadOnlyList<ReminderSelection> ReminderSelections { get; set; }
        }

        private class Adapter : ViewModelRecyclerViewAdapter<AlldayReminderSelectionViewModel>
        {
            private readonly Subject<Unit> _addNewSelected = new Subject<Unit>();
            protected override bool ReloadOnPrepared => false;

            public Adapter(ILifecycleOwner owner, AlldayReminderSelectionViewModel viewModel) : base(owner, viewModel)
            {
            }

            /// <summary>
            /// One extra position is added for the add row. With 3 selections the count is 4:
            /// positions 0 to 2 are items and 3 is the add row. With no selections only the add row
            /// is shown.
            /// </summary>
            public override int ItemCount => ViewModel.ReminderSelectionCount + 1;

            private (ViewType, Garvivik.Client.Logics.Procedures.Reminder.MutableReminderSelection) GetItemFromPosition(int position)
            {
                // The last position maps to the add row with no item; every earlier position
                // indexes the view model directly.
                if (position == ItemCount - 1) return (ViewType.AddNew, null);
                return (ViewType.Item, ViewModel.GetReminderSelectionAt(position));
            }

            public override int GetItemViewType(int position)
            {
                return (int)GetItemFromPosition(position).Item1;
            }

            public IObservable<Unit> AddNewSelected => _addNewSelected.AsObservable();
            private readonly Subject<Unit> _clicked = new Subject<Unit>();
            public IObservable<Unit> Clicked => _clicked.AsObservable();

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                switch ((ViewType)viewType)
                {
                    case ViewType.Item:
                    {
                        var viewHolder = RecyclerViewViewHolder.FromView(this, new OneLineWithCheckBoxItem(parent.Context));
                        // The position is read from AdapterPosition when the event fires rather
                        // than captured at creation, because a recycled holder is later bound to
                        // other positions.
                        viewHolder.ItemView.CheckedChange += (sender, e) =>
                        {
                            var item = GetItemFromPosition(viewHolder.AdapterPosition).Item2;
                            // There is no selection behind the add row, so the handler stops here.
                            if (item == null) return;
                            // Selecting a row that was not selected, once the limit is reached,
                            // reverts the checkbox and notifies instead of updating the view
                            // model.
                            if (!item.IsSelected && !ViewModel.CanMakeReminderSelected())
                            {
                                viewHolder.ItemView.Checked = false;
                                GarvivikApplication.Current.GarvivikNotification.PushCritical(Android.App.Application.Context.GetString(Resource.String.reminder_selection_upper_limit_message));
                                return;
                            }
                            // Both checking and unchecking pass through AddOrUpdate with the row's
                            // margin and the new checked state.
                            ViewModel.AddOrUpdate(item.MarginMinutes, e.IsChecked);
                            _clicked.OnNext(Unit.Default);
                        };
                        return viewHolder;
                    }
                    case ViewType.AddNew:
                    {
                        var viewHolder = RecyclerViewViewHolder.FromView(this, new OneLineListItem(parent.Context));
                        viewHolder.ItemView.Click += (sender, e) =>
                        {
                            _addNewSelected.OnNext(Unit.Default);
                        };
                        return viewHolder;
                    }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var (viewType, item) = GetItemFromPosition(position);
                switch (viewType)
                {
                    case ViewType.Item:
                    {
                        // Item positions always come from GetReminderSelectionAt, so the item is
                        // expected to be present here.
                        Logger.Assert(item != null);
                        var view = (OneLineWithCheckBoxItem)holder.ItemView;
                        view.Title = ReminderHelper.ToAlldayMarginString(item.MarginMinutes);
                        view.Checked = item.IsSelected;
                        // Item rows hide the icon and stay unactivated, while the add row shows
                        // the plus icon and is activated, which sets the two row kinds apart.
                        view.IconVisibility = ViewStates.Invisible;
                        view.Activated = false;
                        break;
                    }
                    case ViewType.AddNew:
                    {
                        var view = (OneLineListItem)holder.ItemView;
                        view.Title = Application.Context.GetString(Resource.String.reminder_selection_add_new);
                        view.SetIconResource(Resource.Drawable.ic_plus_black);
                        view.Activated = true;
                        break;
                    }
                    default:
                        // Positions only ever map to the two enum values, so any other value is
                        // rejected.
                        throw new ArgumentOutOfRangeException();
                }
            }

            private enum ViewType
            {
                Item,
                AddNew,
            }
        }
    }
}
