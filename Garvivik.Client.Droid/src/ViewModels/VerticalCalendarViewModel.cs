/*
 * Drives a vertically scrolling monthly calendar. Drawer state, selected stamp, visibility and max
 * band steps are exposed as reactive properties. A mutable SerializableData, kept by
 * PrepareCoreAsync, is updated in place by the save methods and handed back to the base class for
 * saving. Focus events from the application wait for preparation, then either select a date and
 * show the drawer or hide the drawer. Stamp operations look up the stamp and run each change
 * inside Task.Run, returning a failed LogicResult when the stamp no longer exists.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using MessagePack;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.ViewModels
{
    public class VerticalCalendarViewModel : CalendarPerspectiveViewModelBase<VerticalCalendarViewModel.SerializableData>, ICalendarAdornerViewModel, IMaxBandStepsSource, ICalendarAdornerMonthProvider, ICalendarDrawerViewModel
    {
        /// <summary>
        /// Stays 0 until the view calls UpdateMaxBandSteps.
        /// </summary>
        private readonly ReactiveProperty<int> _maxBandSteps = new ReactiveProperty<int>(initialValue: 0);
        private readonly ReactiveProperty<bool> _canShow = new ReactiveProperty<bool>(initialValue: false);
        private readonly ReactiveProperty<DrawerState> _drawerState = new ReactiveProperty<DrawerState>();
        private readonly ReactiveProperty<SelectedStamp?> _selectedStamp = new ReactiveProperty<SelectedStamp?>();

        /// <summary>
        /// Null until PrepareCoreAsync. SaveScrollPosition and SaveDrawerState check for null,
        /// SetInitialDateAsync first waits for Prepared, but GetSavedScrollTarget and
        /// GetSavedDrawerState read it directly.
        /// </summary>
        private SerializableData _serializableData;
        /// <summary>
        /// Stays false until NotifySavedScrollTargetApplied. Until then, scroll positions the view
        /// reports cannot overwrite the saved target before it has been restored.
        /// </summary>
        private bool _savedScrollTargetApplied;
        /// <summary>
        /// Computed on first read of WeekCount and never cleared in this class.
        /// </summary>
        private int? _weekCountCache;

        public IReadOnlyReactiveProperty<int> MaxBandSteps => _maxBandSteps;

        public override CalendarPerspectiveType PerspectiveType => CalendarPerspectiveType.Monthly;

        /// <summary>
        /// Falls back to the clock's current date when the drawer has no selected date.
        /// </summary>
        public override UserDate DateForAnotherPerspective => DrawerState.Value.SelectedDate ?? GarvivikApplication.Current.Clock.Now().UserDate;

        public override IReadOnlyReactiveProperty<bool> CanShow => _canShow;
        public UserWeek FirstWeek => Calendar.GetFirstWeek();
        public UserWeek LastWeek => Calendar.GetLastWeek();
        public IReadOnlyReactiveProperty<UserDate> Today { get; }
        public IReadOnlyReactiveProperty<UserMonth> StandardMonth { get; }
        public int WeekCount
        {
            get
            {
                if (_weekCountCache != null)
                {
                    return _weekCountCache.Value;
                }
                // The difference from the first week's start to the last week's end is treated as
                // a day count with an inclusive end. For example, five weeks differ by 34, giving
                // (34 + 1) / 7 = 5.
                int actualDayCount = (LastWeek.Term.End - FirstWeek.Term.Start);
                _weekCountCache = (actualDayCount + 1) / 7;
                return _weekCountCache.Value;
            }
        }

        public VerticalCalendarAdornerCache AdornerCache { get; }
        public IReadOnlyReactiveProperty<DrawerState> DrawerState => _drawerState;
        public IReadOnlyReactiveProperty<SelectedStamp?> SelectedStamp => _selectedStamp;

        public VerticalCalendarViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            AdornerCache = new VerticalCalendarAdornerCache(this);
            // Starts with the clock's current date and then follows DateChanged. The property is
            // disposed with this view model.
            Today = GarvivikApplication.Current.Clock.DateChanged
                .Select(x => x.UserDate)
                .StartWith(GarvivikApplication.Current.Clock.Now().UserDate)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // DistinctUntilChanged drops DateChanged events that stay within the same month, so
            // the value changes only when the month does.
            StandardMonth = GarvivikApplication.Current.Clock.DateChanged
                .Select(x => x.UserDate.ToMonth())
                .DistinctUntilChanged()
                .StartWith(GarvivikApplication.Current.Clock.Now().UserDate.ToMonth())
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Uses a weak subscription, and FocusAsync is not awaited, so a handler still waiting
            // for preparation does not block the focus source.
            GarvivikApplication.Current.CalendarItemFocus.Source
                .SubscribeWeakWithLogging(x => FocusAsync(x).Forget())
                .AddTo(Disposables);
        }

        /// <summary>
        /// Scroll position is null, so the date decides the scroll target. A hidden drawer starts
        /// with no selected date, matching DrawerState.Hidden.
        /// </summary>
        public Task InitializeAsync(UserDate initialDate, DrawerVisibility drawerVisibility)
        {
            var serializableData = new SerializableData
            {
                ScrollPosition = null,
                ScrollDate = initialDate,
                SelectedDate = drawerVisibility == DrawerVisibility.Hidden ? (UserDate?)null : initialDate,
                DrawerVisibility = drawerVisibility
            };
            return PrepareAsync(serializableData);
        }

        public void NotifyCanShow()
        {
            _canShow.Value = true;
        }

        public void UpdateMaxBandSteps(int maxBandSteps)
        {
            _maxBandSteps.Value = maxBandSteps;
        }

        public void UpdateCurrentDate(UserDate date)
        {
            SetCurrentDate(date);
        }

        public void UpdateSelectedDate(UserDate? date)
        {
            _drawerState.Value = _drawerState.Value.WithSelectedDate(date);
        }

        public void UpdateDrawerVisibility(DrawerVisibility visibility)
        {
            // A hidden drawer has no selected date (as DrawerState.Hidden), else the date's
            // subscription shows the drawer again at once.
            _drawerState.Value = visibility == DrawerVisibility.Hidden ? ViewModels.DrawerState.Hidden : _drawerState.Value.WithVisibility(visibility);
        }

        public void UpdateDrawerState(DrawerState state)
        {
            _drawerState.Value = state;
        }

        private async Task FocusAsync(CalendarItemFocus.IFocus focus)
        {
            // Waits for the first true from Prepared. If the sequence ends without one, the
            // default false returns early.
            var prepared = await Prepared.FirstOrDefaultAsync(x => x);
            if (!prepared)
            {
                return;
            }
            switch (focus)
            {
                case CalendarItemFocus.IDay day:
                    UpdateSelectedDateByFocusAsync(day.TargetDate).Forget();
                    break;
                case CalendarItemFocus.IUnfocus _:
                    UpdateDrawerState(ViewModels.DrawerState.Hidden);
                    break;
                case CalendarItemFocus.INothing _: // 何も変更しない
                    break;
            }
        }

        /// <summary>
        /// Acts only when the saved drawer visibility is not Hidden. It retargets the scroll date,
        /// shows the drawer on that date, then copies the drawer state into the serialized data.
        /// </summary>
        private async Task UpdateSelectedDateByFocusAsync(UserDate date)
        {
            if (GetSavedDrawerState().Visibility != DrawerVisibility.Hidden)
            {
                await SetInitialDateAsync(date);
                UpdateDrawerState(new DrawerState(date, DrawerVisibility.Shown));
                SaveDrawerState();
            }
        }

        /// <summary>
        /// Reads the serialized data directly, so it is valid only after preparation.
        /// </summary>
        public VerticalCalendarScrollTarget GetSavedScrollTarget()
        {
            return new VerticalCalendarScrollTarget(_serializableData.ScrollPosition, _serializableData.ScrollDate);
        }

        public DrawerState GetSavedDrawerState()
        {
            return new DrawerState(_serializableData.SelectedDate, _serializableData.DrawerVisibility);
        }

        /// <summary>
        /// Positions are ignored until the saved target has been applied and the data has been
        /// prepared.
        /// </summary>
        public void SaveScrollPosition(NormalizedScrollPosition position)
        {
            if (!_savedScrollTargetApplied)
            {
                return;
            }

            if (_serializableData == null)
            {
                return;
            }

            _serializableData.ScrollPosition = position;
        }

        public void NotifySavedScrollTargetApplied()
        {
            _savedScrollTargetApplied = true;
        }

        /// <summary>
        /// Copies the live drawer state into the serialized data, which is what GetSerializableData
        /// hands to the base class.
        /// </summary>
        public void SaveDrawerState()
        {
            if (_serializableData == null)
            {
                return;
            }

            _serializableData.SelectedDate = DrawerState.Value.SelectedDate;
            _serializableData.DrawerVisibility = DrawerState.Value.Visibility;
        }

        /// <summary>
        /// Waits until Prepared emits true, then clears the saved position so the scroll target is
        /// given by the date alone.
        /// </summary>
        public override async Task SetInitialDateAsync(UserDate dateInterested)
        {
            await Prepared.Where(x => x).FirstAsync();
            _serializableData.ScrollPosition = null;
            _serializableData.ScrollDate = dateInterested;
        }

        public void UpdateSelectedStamp(SelectedStamp? selectedStamp)
        {
            _selectedStamp.Value = selectedStamp;
        }
        /// <summary>
        /// Creating and adding the stamp runs inside Task.Run, off the calling thread.
        /// </summary>
        public Task<StandaloneStamp> CreateAndAddStandaloneStampAsync(StampId stampId, UserDate date, StampPosition position)
        {
            return Task.Run(() =>
            {
                var stamp = new Stamps.GarvivikStamp(stampId);
                return GarvivikApplication.Current.Calendar.StampSetSelection.CreateAndAddStandalone(stamp, date, position);
            });
        }

        /// <summary>
        /// If moving needs a scope choice, it returns the options without moving, so the caller can
        /// ask and then call MoveStampAsync. Otherwise it moves only this occurrence. Both paths
        /// succeed, and the caller tells them apart by RequireSelection.
        /// </summary>
        public Task<LogicResult<RoutineApplicableScopeOptions>> MoveStampOrSelectableScopesAsync(StampIdKey stampIdKey, UserDate date, StampPosition position)
        {
            return Task.Run(() =>
            {
                var stamp = Stamp.GetOrNull(stampIdKey);
                if (stamp == null)
                {
                    return LogicResult.Failure<RoutineApplicableScopeOptions>();
                }

                var moveOptions = stamp.GetMoveOptions(date);
                if (moveOptions.RequireSelection)
                {
                    return LogicResult.Success(moveOptions);
                }

                stamp.Move(date, position, RoutineApplicableScope.Only);
                return LogicResult.Success(moveOptions);
            });
        }

        /// <summary>
        /// Moves with a scope the caller has already chosen, and fails if the stamp is gone.
        /// </summary>
        public Task<LogicResult> MoveStampAsync(StampIdKey stampIdKey, UserDate date, StampPosition position, RoutineApplicableScope scope)
        {
            return Task.Run(() =>
            {
                var stamp = Stamp.GetOrNull(stampIdKey);
                if (stamp == null)
                {
                    return LogicResult.Failure<RoutineApplicableScopeOptions>();
                }

                stamp.Move(date, position, scope);
                return LogicResult.Success();
            });
        }
        /// <summary>
        /// Returns None when nothing is selected, when the selection type is not Select, or for an
        /// unlisted stamp type. Standalone stamps map to creation arguments; schedules and routine
        /// items map to schedule-edit parameters, and normal routine items also carry their repeat
        /// order.
        /// </summary>
        [NotNull]
        public StampEditParameters GetSelectedStampEditParameters()
        {
            var selectedStamp = SelectedStamp.Value;
            if (selectedStamp == null)
            {
                return StampEditParameters.None;
            }

            if (selectedStamp.Value.SelectionType != StampSelectionType.Select)
            {
                return StampEditParameters.None;
            }

            var stampId = selectedStamp.Value.Stamp.GetId();
            switch (stampId.Type)
            {
                case StampType.Standalone:
                    return new StampEditParameters(new CalendarItemCreationViewModel.CreationArgs.StampCreate(stampId.Id.Cast(ClientObjectId.StandaloneStamp)), null);
                case StampType.Schedule:
                    return new StampEditParameters(null, new ScheduleEditViewModel.EditorParameters.NormalScheduleEdit(stampId.Id.Cast(ClientObjectId.Schedule)));
                case StampType.NormalRoutineItem:
                    return new StampEditParameters(null, new ScheduleEditViewModel.EditorParameters.RoutineScheduleEdit(stampId.Id.Cast(ClientObjectId.Routine), stampId.RepeatOrder));
                case StampType.AnomalyRoutineItem:
                    return new StampEditParameters(null, new ScheduleEditViewModel.EditorParameters.AnomalyScheduleEdit(stampId.Id.Cast(ClientObjectId.AnomalyRoutine)));
                default:
                    return StampEditParameters.None;
            }
        }

        /// <summary>
        /// Captures the selection before Task.Run. It deletes at once only when neither
        /// confirmation nor a scope choice is needed. It always returns the delete parameters, so
        /// the caller can confirm and then call DeleteStampAsync. The selected stamp is not cleared
        /// here.
        /// </summary>
        public async Task<LogicResult<StampDeleteParameters>> TryDeleteSelectedStampAsync()
        {
            var selectedStamp = SelectedStamp.Value;
            if (selectedStamp == null)
            {
                return LogicResult.Failure<StampDeleteParameters>();
            }

            if (selectedStamp.Value.SelectionType != StampSelectionType.Select)
            {
                return LogicResult.Failure<StampDeleteParameters>();
            }

            var stamp = selectedStamp.Value.Stamp;

            var result = await Task.Run(() =>
            {
                if (!stamp.RequireDeleteConfirmation && !stamp.DeleteOptions.RequireSelection)
                {
                    stamp.Delete(RoutineApplicableScope.Only);
                }
                return LogicResult.Success(new StampDeleteParameters(stamp.GetId(), stamp.OriginDate, stamp.RequireDeleteConfirmation, stamp.DeleteOptions));
            });
            return result;
        }

        /// <summary>
        /// Deletes with a scope the caller has chosen; a stamp that no longer exists yields
        /// failure.
        /// </summary>
        public Task<LogicResult> DeleteStampAsync(StampIdKey stampIdKey, RoutineApplicableScope scope)
        {
            return Task.Run(() =>
            {
                var stamp = Stamp.GetOrNull(stampIdKey);
                if (stamp == null)
                {
                    return LogicResult.Failure();
                }

                stamp.Delete(scope);
                return LogicResult.Success();
            });
        }

        /// <summary>
        /// Returns the same mutable instance that the save methods update, not a copy.
        /// </summary>
        protected override SerializableData GetSerializableData()
        {
            return _serializableData ?? throw GetSaveStateBeforePreparedException();
        }

        /// <summary>
        /// Keeps the reference, so later SaveScrollPosition, SaveDrawerState and
        /// SetInitialDateAsync calls change what is saved next.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data)
        {
            _serializableData = data;

            return Task.CompletedTask;
        }

        ICalendarAdornerCache ICalendarAdornerViewModel.Cache => AdornerCache;

        /// <summary>
        /// Integer keys make the Key numbers the serialized layout, so they must stay stable for
        /// saved state to restore.
        /// </summary>
        [MessagePackObject(keyAsPropertyName: false)]
        public class SerializableData
        {
            [Key(0)]
            public NormalizedScrollPosition? ScrollPosition { get; set; }
            [Key(1)]
            public UserDate ScrollDate { get; set; }
            [Key(2)]
            public UserDate? SelectedDate { get; set; }
            [Key(3)]
            public DrawerVisibility DrawerVisibility { get; set; }
        }
    }
    /// <summary>
    /// Pairs the saved scroll position, which can be null, with the saved date;
    /// GetSavedScrollTarget returns it to the view.
    /// </summary>
    public readonly struct VerticalCalendarScrollTarget
    {
        public NormalizedScrollPosition? ScrollPosition { get; }
        public UserDate ScrollDate { get; }

        public VerticalCalendarScrollTarget(NormalizedScrollPosition? scrollPosition, UserDate scrollDate)
        {
            ScrollPosition = scrollPosition;
            ScrollDate = scrollDate;
        }
    }
}
