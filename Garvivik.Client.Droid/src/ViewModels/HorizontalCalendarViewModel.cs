/*
 * Backs a horizontally scrolled monthly calendar by keeping the current month page and a drawer
 * state (selected date plus visibility) in reactive properties that the view observes. Startup and
 * saved state both use the SerializableData record: InitializeAsync builds one for PrepareAsync,
 * GetSerializableData captures one, and PrepareCoreAsync writes one back. Calendar-item focus
 * changes, subscribed in the constructor, pass through Focus and may move the page or show or hide
 * the drawer. Stamp create, move and delete work runs on the thread pool via Task.Run and reports
 * through LogicResult. Moving and deleting take two steps: the first call returns scope options
 * when the user must choose, and a second call performs the action with the chosen scope.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using static Garvivik.Client.Logics.Domains.Calendar.CalendarItemFocus;
using Garvivik.Client.Reactive;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using MessagePack;
using static Garvivik.Client.GarvivikApplication;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>カレンダー画面(横スクロールの月版)のビューモデル。</summary>
    public class HorizontalCalendarViewModel : CalendarPerspectiveViewModelBase<HorizontalCalendarViewModel.SerializableData>, IHorizontalCalendarPageHost, ICalendarDrawerViewModel
    {
        /// <summary>
        /// Emits only from DeselectStamp, telling the view to clear its stamp selection.
        /// </summary>
        private readonly Subject<Unit> _stampDeselectionRequested = new Subject<Unit>();
        private readonly ReactiveProperty<DrawerState> _drawerState = new ReactiveProperty<DrawerState>();
        /// <summary>
        /// May have no value until preparation runs, which is why UpdateSelectedDateByFocus checks
        /// HasValue before reading it.
        /// </summary>
        private readonly ReactiveProperty<HorizontalCalendarPageInfo> _currentPageInfo = new ReactiveProperty<HorizontalCalendarPageInfo>();

        /// <inheritdoc/>
        public IObservable<Unit> StampDeselectionRequested => _stampDeselectionRequested;
        /// <inheritdoc/>
        public IReadOnlyReactiveProperty<HorizontalCalendarPageInfo> CurrentPageInfo => _currentPageInfo;
        /// <inheritdoc/>
        public IReadOnlyReactiveProperty<DrawerState> DrawerState => _drawerState;
        /// <inheritdoc/>
        public int MonthCount => HorizontalCalendarPageInfo.MonthCount;
        /// <inheritdoc/>
        public UserWeek FirstWeek => Client.Logics.Domains.Calendar.Calendar.GetFirstWeek();

        /// <inheritdoc/>
        public override CalendarPerspectiveType PerspectiveType => CalendarPerspectiveType.Monthly;

        /// <inheritdoc/>
        public override UserDate DateForAnotherPerspective => DrawerState.Value.SelectedDate ?? Current.Clock.Now().UserDate;

        /// <summary><see cref="HorizontalCalendarViewModel"/> のインスタンスを構築します。</summary>
        public HorizontalCalendarViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            // The subscription is added to Disposables, so it ends with this view model, and each
            // focus value is handled by Focus.
            Current.CalendarItemFocus.Source.SubscribeWeakWithLogging(Focus).AddTo(Disposables);
        }

        /// <inheritdoc/>
        public Task InitializeAsync(UserDate initialDate, DrawerVisibility drawerVisibility)
        {
            // A selected date is kept only when the drawer is not Hidden, so a hidden drawer
            // starts with no selection while the page still opens on the month of initialDate.
            var data = new SerializableData
            {
                CurrentPageInfo = HorizontalCalendarPageInfo.FromMonth(initialDate.ToMonth()),
                SelectedDate = drawerVisibility != DrawerVisibility.Hidden ? initialDate : (UserDate?)null,
                DrawerVisibility = drawerVisibility,
            };
            return PrepareAsync(data);
        }

        /// <inheritdoc/>
        protected override SerializableData GetSerializableData()
        {
            // Mirrors the three fields that PrepareCoreAsync reads back, taking the date and
            // visibility from the current drawer state.
            return new SerializableData
            {
                CurrentPageInfo = _currentPageInfo.Value,
                SelectedDate = DrawerState.Value.SelectedDate,
                DrawerVisibility = DrawerState.Value.Visibility,
            };
        }

        /// <inheritdoc/>
        protected override Task PrepareCoreAsync(SerializableData data) => ProfilerHelper.Run(() =>
        {
            // The page is set before the drawer state, so observers of the drawer already see the
            // restored month.
            _currentPageInfo.Value = data.CurrentPageInfo;
            UpdateDrawerState(new DrawerState(data.SelectedDate, data.DrawerVisibility));
        }, ProfilerSession);

        /// <inheritdoc/>
        public override async Task SetInitialDateAsync(UserDate dateInterested)
        {
            // Waits for the first true from Prepared, so the page set here comes after the page
            // PrepareCoreAsync writes instead of possibly being replaced by it.
            await Prepared.Where(x => x).FirstAsync();
            _currentPageInfo.Value = HorizontalCalendarPageInfo.FromMonth(dateInterested.ToMonth());
        }

        /// <inheritdoc/>
        public void UpdateMonthWithCurrentDate(UserDate date)
        {
            _currentPageInfo.Value = HorizontalCalendarPageInfo.FromMonth(date.ToMonth());
            // The month page is switched first and then the base SetCurrentDate is applied for the
            // same date.
            SetCurrentDate(date);
        }

        /// <inheritdoc/>
        public void DeselectStamp()
        {
            _stampDeselectionRequested.OnNext(Unit.Default);
        }

        /// <inheritdoc/>
        public Task<StandaloneStamp> CreateAndAddStandaloneStampAsync(StampId stampId, UserDate date, StampPosition position)
        {
            return Task.Run(() => Current.Calendar.StampSetSelection.CreateAndAddStandalone(new GarvivikStamp(stampId), date, position));
        }

        /// <inheritdoc/>
        public Task<LogicResult<RoutineApplicableScopeOptions>> MoveStampOrSelectableScopesAsync(StampIdKey stampIdKey, UserDate date, StampPosition position)
        {
            // Returns a failure when the key no longer resolves to a stamp. If the move options
            // require a scope choice, the options are returned without moving, and the caller is
            // expected to follow up with MoveStampAsync. Otherwise the stamp is moved for all
            // occurrences. Both success paths return the same options, so callers tell them apart
            // by RequireSelection.
            return Task.Run(() =>
            {
                var stamp = Stamp.GetOrNull(stampIdKey);
                if (stamp == null)
                    return LogicResult.Failure<RoutineApplicableScopeOptions>(null, null);

                var options = stamp.GetMoveOptions(date);
                if (options.RequireSelection)
                    return LogicResult.Success(options);

                stamp.Move(date, position, RoutineApplicableScope.All);
                return LogicResult.Success(options);
            });
        }

        /// <inheritdoc/>
        public Task<LogicResult> MoveStampAsync(StampIdKey stampIdKey, UserDate date, StampPosition position, RoutineApplicableScope scope)
        {
            // This is the second step after MoveStampOrSelectableScopesAsync. It applies the
            // caller's chosen scope and fails only when the stamp cannot be found.
            return Task.Run<LogicResult>(() =>
            {
                var stamp = Stamp.GetOrNull(stampIdKey);
                if (stamp == null)
                    return LogicResult.Failure<RoutineApplicableScopeOptions>(null, null);

                stamp.Move(date, position, scope);
                return LogicResult.Success();
            });
        }

        /// <inheritdoc/>
        [NotNull]
        public StampEditParameters GetStampEditParameters(Stamp stamp)
        {
            var stampId = stamp.GetId();
            // Standalone stamps open the item creation screen, and the other three kinds open the
            // schedule editor. Normal routine items also carry RepeatOrder to identify the
            // occurrence. Any other type yields StampEditParameters.None.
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

        /// <inheritdoc/>
        public async Task<LogicResult<StampDeleteParameters>> TryDeleteStampAsync(Stamp stamp)
        {
            var result = await Task.Run(() =>
            {
                // The stamp is deleted at once only when it needs neither confirmation nor a scope
                // choice. In every case the parameters are returned, so the caller can ask the
                // user and then call DeleteStampAsync.
                if (!stamp.RequireDeleteConfirmation && !stamp.DeleteOptions.RequireSelection)
                    stamp.Delete(RoutineApplicableScope.All);
                return LogicResult.Success(new StampDeleteParameters(stamp.GetId(), stamp.OriginDate, stamp.RequireDeleteConfirmation, stamp.DeleteOptions));
            });
            return result;
        }

        /// <inheritdoc/>
        public Task<LogicResult> DeleteStampAsync(StampIdKey stampIdKey, RoutineApplicableScope scope)
        {
            return Task.Run(() =>
            {
                // A stamp that has disappeared since TryDeleteStampAsync gives a failure rather
                // than an exception.
                var stamp = Stamp.GetOrNull(stampIdKey);
                if (stamp == null)
                    return LogicResult.Failure(null);

                stamp.Delete(scope);
                return LogicResult.Success();
            });
        }

        /// <inheritdoc/>
        public void UpdateDrawerState(DrawerState drawerState)
        {
            _drawerState.Value = drawerState;
        }

        /// <summary>フォーカスの変更を購読します。</summary>
        private void Focus(IFocus focus)
        {
            // Only day focus and unfocus are handled; any other focus kind is ignored.
            switch (focus)
            {
                case IDay day:
                    UpdateSelectedDateByFocus(day.TargetDate);
                    break;

                case IUnfocus _:
                    UpdateDrawerState(Droid.ViewModels.DrawerState.Hidden);
                    break;
            }
        }

        /// <summary>フォーカスに合わせて、選択状態を更新します。</summary>
        private void UpdateSelectedDateByFocus(UserDate date)
        {
            // Drawerが出ていない場合は、ユーザーが直接操作しているわけではないので、日付更新はしない
            if (_drawerState.Value.Visibility == DrawerVisibility.Hidden)
                return;

            // Without a current page there is no month to compare against, so the focus is
            // dropped.
            if (!_currentPageInfo.HasValue)
                return;

            // 今選択されているページと同じなら、選択中の日付だけ更新(スーッと消えて間をおいて出てくる動作を省略)する。
            if (_currentPageInfo.Value.GetTerm().Contains(date))
            {
                SetCurrentDate(date);
                UpdateDrawerState(new DrawerState(date, DrawerVisibility.Shown));
                return;
            }

            UpdateMonthWithCurrentDate(date);
            UpdateDrawerState(Droid.ViewModels.DrawerState.Hidden);
        }

        /// <summary>
        /// The MessagePack keys fix the stored field order, so renumbering them would stop
        /// previously saved data from being read back correctly.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public HorizontalCalendarPageInfo CurrentPageInfo { get; set; }

            [Key(1)]
            public UserDate? SelectedDate { get; set; }

            [Key(2)]
            public DrawerVisibility DrawerVisibility { get; set; }
        }
    }
}
