/*
 * Supplies the day view of the timeline calendar by filling in a generic base with its argument
 * type, view model and serializable view model data. CreateInstance packs the starting date into
 * Args, and InitializeViewModel later passes that date, with an invalid scroll position, to the
 * view model's asynchronous initialization.
 */
using Android.Views;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    ///     日ビューのフラグメントを提供します。
    /// </summary>
    public class DailyCalendarFragment
        : TimelineCalendarFragmentBase<DailyCalendarFragment.Args, DailyCalendarViewModel, DailyCalendarViewModel.SerializableData>
    {
        protected override bool RequireApplicationStarted
            => true;

        /// <inheritdoc />
        public override CalendarPerspectiveType PerspectiveType
            => CalendarPerspectiveType.MultipleDays;

        public class Args : FragmentArgs<DailyCalendarFragment>
        {
            /// <summary>
            /// MessagePack stores this property under index zero, so changing the key alters the
            /// serialized layout of the arguments.
            /// </summary>
            [Key(0)]
            public UserDate InitialDate { get; set; }
        }

        /// <summary>
        ///     <see cref="DailyCalendarFragment" /> の新しいインスタンスを作成します。
        /// </summary>
        /// <param name="initialDate">初期カレンダーの日付。</param>
        /// <returns></returns>
        public static DailyCalendarFragment CreateInstance(UserDate initialDate)
            => new Args { InitialDate = initialDate }.CreateFragment();

        /// <inheritdoc />
        public override void OnMainAction()
        {
            // Uses the view model's current date rather than the initial argument, so a new item
            // follows the day the user has moved to.
            var date = ViewModel.CurrentDate.Value;
            // The returned task is dropped with Forget, so this handler returns without waiting
            // for the creation dialog.
            CalendarItemCreation.FromCenterAction(date, false).ToCreationParameter().ShowAsyncIfAttached(this, Context).Forget();
        }

        /// <inheritdoc />
        protected override DailyCalendarViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new DailyCalendarViewModel(lifecycle);

        /// <inheritdoc />
        protected override void InitializeViewModel(DailyCalendarViewModel viewModel, Args args)
            => viewModel.InitializeAsync(args.InitialDate, NormalizedScrollPosition.Invalid).Forget();

        /// <inheritdoc />
        protected override void SetupView(DailyCalendarViewModel viewModel, View view)
            => SetupViewCore(viewModel, view);
    }
}
