/*
 * Shows schedule reminder margins as a checkbox list backed by ScheduleReminderSelectionViewModel
 * and signals every toggle through Updated. On each view creation it builds a new Adapter bound to
 * ViewLifecycleOwner and the view model. It then attaches the Adapter to the RecyclerView with a
 * vertical layout and forwards the Adapter's Clicked events into Updated. The view model is
 * initialized from Args.ReminderSelections without awaiting the result.
 */
namespace Garvivik.Client.Droid.Views
{
    using System;
    using System.Collections.Generic;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using Android.Content;
    using Android.Views;
    using AndroidX.RecyclerView.Widget;
    using Client.Logics;
    using Client.Logics.Procedures.Reminder;
    using Components;
    using Helpers;
    using Infrastructures;
    using JetBrains.Annotations;
    using MessagePack;
    using Reactive;
    using ViewModels;
    using Garvivik.Client.Droid.Infrastructures;
    using Garvivik.Client.Droid.Views.Controls;
    using static ScheduleReminderSelectionFragment;

    public class ScheduleReminderSelectionFragment : ViewModelFragmentBase<Args, ScheduleReminderSelectionViewModel>
    {
        private Adapter _adapter;

        /// <summary>
        /// Created with the fragment, so Updated stays the same stream across view recreations.
        /// Callers see only the observable side.
        /// </summary>
        private readonly Subject<Unit> _updated = new Subject<Unit>();
        public IObservable<Unit> Updated => _updated.AsObservable();

        public ScheduleReminderSelectionFragment()
        {
            // This outer subscription lives as long as the fragment. The inner Clicked
            // subscription is added to ViewCleanable, so its lifetime follows the current view.
            OnViewCreatedAsObservable.SubscribeWeakWithLogging(x =>
            {
                // If the fragment is not attached, no adapter is built for this view.
                if (!this.IsAttached("Fragment がアタッチされていません")) return;
                _adapter = new Adapter(ViewLifecycleOwner, ViewModel);
                var recyclerView = x.View.FindById<RecyclerView>(Resource.Id.List);
                recyclerView.SetLayoutManager(new LinearLayoutManager(RequireContext(), LinearLayoutManager.Vertical, false));
                recyclerView.SetAdapter(_adapter);
                _adapter.Clicked.SubscribeWeakWithLogging(_ =>
                {
                    _updated.OnNext(Unit.Default);
                }).AddTo(ViewCleanable);
            }).AddTo(LifetimeCleanable);
        }

        protected override int LayoutResource => Resource.Layout.fragment_schedule_reminder_selection;

        protected override bool RequireApplicationStarted => false;

        protected override ScheduleReminderSelectionViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new ScheduleReminderSelectionViewModel(lifecycle);
        }

        protected override void InitializeViewModel(ScheduleReminderSelectionViewModel viewModel, Args args)
        {
            // Forget starts initialization without awaiting it; the list fills from the view
            // model's state.
            viewModel.InitializeAsync(args.ReminderSelections).Forget();
        }

        protected override void SetupView(ScheduleReminderSelectionViewModel viewModel, View view)
        {
        }

        public class Args : FragmentArgs<ScheduleReminderSelectionFragment>
        {
            [Key(0)]
            [CanBeNull]
            public IReadOnlyList<ReminderSelection> ReminderSelections { get; set; }
        }

        private class Adapter : ViewModelRecyclerViewAdapter<ScheduleReminderSelectionViewModel>
        {
            private readonly Subject<Unit> _clicked = new Subject<Unit>();
            public IObservable<Unit> Clicked => _clicked.AsObservable();
            protected override bool ReloadOnPrepared => false;

            public Adapter(ILifecycleOwner owner, ScheduleReminderSelectionViewModel viewModel) : base(owner, viewModel)
            {
            }

            /// <summary>
            /// The count is read from the view model on each query rather than cached.
            /// </summary>
            public override int ItemCount => ViewModel.ReminderSelectionCount;

            [Pure]
            [CanBeNull]
            private MutableReminderSelection GetItemFromPosition(int position)
            {
                return ViewModel.GetReminderSelectionAt(position);
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewHolder =
                    RecyclerViewViewHolder.FromView(this, new OneLineWithCheckBoxItem(parent.Context));
                viewHolder.ItemView.IconVisibility = ViewStates.Gone;
                // The item is looked up from AdapterPosition at event time, so a recycled holder
                // updates the row it is currently bound to. The view model is updated by margin
                // minutes before Clicked fires.
                viewHolder.ItemView.CheckedChange += (_, e) =>
                {
                    // ReSharper disable once AccessToModifiedClosure
                    var item = GetItemFromPosition(viewHolder.AdapterPosition);
                    ViewModel.Update(item.MarginMinutes, e.IsChecked);
                    _clicked.OnNext(Unit.Default);
                };
                return viewHolder;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var item = GetItemFromPosition(position);
                // Every position below ItemCount is expected to map to an item.
                Logger.Assert(item != null, "要素が null では困ります");
                var itemView = (OneLineWithCheckBoxItem)holder.ItemView;
                // The title is derived from MarginMinutes by ReminderHelper, and the checkbox
                // mirrors IsSelected.
                itemView.Title = ReminderHelper.ToScheduleMarginString(item.MarginMinutes);
                itemView.Checked = item.IsSelected;
            }
        }
    }
}
