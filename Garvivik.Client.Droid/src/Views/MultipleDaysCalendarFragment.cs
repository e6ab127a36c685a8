/*
 * Hosts the multiple-days perspective of the timeline calendar, showing seven days per page and
 * starting from the date given in its arguments. CreateInstance packs that date into Args, which
 * the base hands back to initialize the view model. The main action opens item creation for the
 * view model's current date.
 */
using System.Reactive.Disposables;
using Android.Views;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using MessagePack;
using Nito.AsyncEx;

namespace Garvivik.Client.Droid.Views
{
    public class MultipleDaysCalendarFragment : TimelineCalendarFragmentBase<MultipleDaysCalendarFragment.Args
        , MultipleDaysCalendarViewModel
        , MultipleDaysCalendarViewModel.SerializableData
    >
    {
        private const int _daysInPage = 7;

        public class Args : FragmentArgs<MultipleDaysCalendarFragment>
        {
            /// <summary>
            /// Serialized by MessagePack under key 0.
            /// </summary>
            [Key(0)] public UserDate InitialDate { get; set; } = default!;
        }

        protected override bool RequireApplicationStarted => true;

        public override CalendarPerspectiveType PerspectiveType =>
            CalendarPerspectiveType.MultipleDays;

        public static MultipleDaysCalendarFragment CreateInstance(UserDate initialDate)
        {
            return new Args
            {
                InitialDate = initialDate
            }.CreateFragment();
        }

        public override void OnMainAction()
        {
            var currentDate = ViewModel.CurrentDate.Value;

            // The task is not awaited, so OnMainAction returns before the creation screen is
            // shown; Context is assumed non-null while the fragment handles the action.
            CalendarItemCreationHelper
                .ToCreationParameter(
                    CalendarItemCreation.FromCenterAction(currentDate, false)
                )
                .ShowAsyncIfAttached(this, Context!)
                .Forget();
        }

        protected override MultipleDaysCalendarViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new MultipleDaysCalendarViewModel(lifecycle);
        }

        protected override void InitializeViewModel(MultipleDaysCalendarViewModel viewModel, Args args)
        {
            // Not awaited, so this method returns before initialization completes; the first page
            // holds seven days counted from the initial date.
            viewModel.InitializeAsync(
                TimelineCalendarPageInfo.From(args.InitialDate, _daysInPage),
                NormalizedScrollPosition.Invalid
            ).Forget();
        }

        protected override void SetupView(MultipleDaysCalendarViewModel viewModel, View? view)
        {
            SetupViewCore(viewModel, view);
        }
    }
}
