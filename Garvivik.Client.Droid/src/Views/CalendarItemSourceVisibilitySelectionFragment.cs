/*
 * Lists calendar item sources with a checkbox per row and lets the user toggle each source's
 * visibility. The adapter is created in CreateAdapter and kept in _adapter. SetupView subscribes
 * to the adapter's check changes and forwards each one to the view model's UpdateVisibility.
 * Binding a row sets its title, a calendar icon tinted with the source colour, and its checked
 * state from IsVisible. Reload starts a reload without awaiting it.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Nito.AsyncEx;
using Garvivik.Client.Droid.Views.Controls;
using Object = Java.Lang.Object;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarItemSourceVisibilitySelectionFragment :
        CalendarItemSourceListFragmentBase<CalendarItemSourceVisibilitySelectionFragment.Args, CalendarItemSourceVisibilitySelectionViewModel>
    {
        private Adapter _adapter;

        protected override bool RequireApplicationStarted => true;

        protected override CalendarItemSourceVisibilitySelectionViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new CalendarItemSourceVisibilitySelectionViewModel(lifecycle);

        protected override void InitializeViewModel(CalendarItemSourceVisibilitySelectionViewModel viewModel, Args args)
            => viewModel.InitializeAsync().Forget();

        protected override void SetupView(CalendarItemSourceVisibilitySelectionViewModel viewModel, View view)
        {
            base.SetupView(viewModel, view);

            // _adapter is assigned only in CreateAdapter, so it must already exist once
            // base.SetupView returns or this subscription fails.
            _adapter.CheckedChanged.SubscribeWeakWithLogging(x => ViewModel.UpdateVisibility(x.source, x.checkedValue))
                .AddTo(SetupViewCleanable);
        }

        protected override AdapterBase CreateAdapter()
            => _adapter = new Adapter(SetupViewLifecycleOwner, ViewModel);

        /// <summary>
        /// The reload is not awaited, so the method returns before the list is refreshed.
        /// </summary>
        public void Reload()
            => ViewModel.ReloadAsync().Forget();

        public class Args : FragmentArgs<CalendarItemSourceVisibilitySelectionFragment>
        {
        }

        private class Adapter : AdapterBase
        {
            /// <summary>
            /// The adapter alone pushes into this subject, and outside code sees only the
            /// IObservable view of it.
            /// </summary>
            private readonly Subject<(CalendarItemSourceListViewModelItem.Source, bool)> _checkedChanged =
                new Subject<(CalendarItemSourceListViewModelItem.Source, bool)>();

            public IObservable<(CalendarItemSourceListViewModelItem.Source source, bool checkedValue)> CheckedChanged => _checkedChanged;

            public Adapter(ILifecycleOwner owner, CalendarItemSourceVisibilitySelectionViewModel viewModel)
                : base(owner, viewModel)
            {
            }

            protected override RecyclerView.ViewHolder OnCreateSourceViewHolder(ViewGroup parent)
            {
                var viewHolder = RecyclerViewViewHolder.FromView(this, new OneLineWithCheckBoxItem(parent.Context));
                // The handler is attached once, when the holder is created, so it reads the
                // holder's position at the moment the event fires rather than at bind time.
                viewHolder.ItemView.CheckedChange +=
                    (sender, e) =>
                    {
                        // The row is assumed to be a Source; a row of any other item type would
                        // make this cast throw.
                        var source = (CalendarItemSourceListViewModelItem.Source)GetItemFromPosition(viewHolder.AdapterPosition);
                        _checkedChanged.OnNext((source, e.IsChecked));
                    };
                return viewHolder;
            }

            protected override void OnBindSourceViewHolder(RecyclerView.ViewHolder holder,
                CalendarItemSourceListViewModelItem.Source source)
            {
                var item = (OneLineWithCheckBoxItem)holder.ItemView;
                item.Title = source.Value.Name;
                item.SetIconResource(Resource.Drawable.ic_calendar_item);
                item.SetIconScaleType(ImageView.ScaleType.CenterInside);
                // The icon tint comes from the source's own colour, converted to an Android
                // colour.
                item.IconTintList = ColorStateList.ValueOf(source.Color.ToAndroidColor());
                item.Checked = source.IsVisible;
            }
        }
    }
}
