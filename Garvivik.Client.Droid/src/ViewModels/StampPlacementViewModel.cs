/*
 * Backs the stamp-picking step of calendar item creation. InitializeAsync records Stamp as the
 * latest creation type and hands a new SerializableData wrapping the caller's CreationState to the
 * base class's PrepareAsync. PrepareCoreAsync stores that data, loads the stamp sets and settles
 * which set is selected. It writes that choice back to the shared StampSetSelection store whenever
 * it changes it. After preparation, GetStampsAsync serves a set's stamps. GetCreationArgs rebuilds
 * schedule and task editor parameters from the saved CreationState, so both rely on preparation
 * having run first.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client;
using Garvivik.Client.Droid;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class StampPlacementViewModel : MessagePackViewModelBase<StampPlacementViewModel.SerializableData>
    {
        /// <summary>
        /// Null until PrepareCoreAsync runs. GetSerializableData throws while it is null, and
        /// GetCreationArgs dereferences it with !.
        /// </summary>
        private SerializableData? _serializableData = null;

        /// <summary>
        /// Null until prepared; reading SelectedStampSetId before then throws
        /// InvalidOperationException from Nullable.Value.
        /// </summary>
        private SelectableStampSetId? _selectedStampSetId = null;
        public IReadOnlyList<GarvivikStampSet>? StampSets { get; private set; }

        public SelectableStampSetId SelectedStampSetId => _selectedStampSetId!.Value;

        public StampPlacementViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        public Task InitializeAsync([NotNull] CreationState creationState)
        {
            GarvivikApplication.Current.PreferencesStorage.SetLatestCreationItemType(CalendarItemCreationType.Stamp);
            return PrepareAsync(new SerializableData
            {
                CreationState = creationState,
            });
        }

        protected override SerializableData GetSerializableData()
            => _serializableData ?? throw GetSaveStateBeforePreparedException();

        /// <summary>
        /// The selection is resolved in three steps: start from the stored selection, override it
        /// during the first visit, and fall back to History when the stored set no longer exists.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data)
            => ProfilerHelper.Run(() =>
            {
                _serializableData = data;
                StampSets = GarvivikApplication.Current.UserContext.StampSets.GetStampSets();
                var stampSetId = GarvivikApplication.Current.Calendar.StampSetSelection.GetSelectedStampSetId();

                // Before the StampPlacement hint is recorded, set 1 is forced if it is loaded,
                // else the first set. Example: loaded ids 3, 1, 5 give 1; ids 3, 5 give 3. The
                // choice is persisted so later reads agree.
                if (!GetIsTutorialShown() && StampSets.Any())
                {
                    stampSetId = new(StampSets
                        .Where(x => x.Id == new StampSetId(1))
                        .Select(x => x.Id)
                        .DefaultIfEmpty(StampSets.First().Id)
                        .First());

                    GarvivikApplication.Current.Calendar.StampSetSelection.UpdateSelectedStampSet(stampSetId);
                }
                else if (stampSetId.Id is { } idValue
                 && StampSets.All(x =>
                 {
                     var otherId = x.Id;
                     return !(idValue == otherId);
                 }))
                {
                    stampSetId = SelectableStampSetId.History;
                }

                // Only assigned after StampSets is filled, so SelectedStampSetId and
                // GetStampsAsync see consistent data.
                _selectedStampSetId = stampSetId;
            }, ProfilerSession);

        public bool GetIsTutorialShown() => GarvivikApplication.Current.PreferencesStorage
            .GetHintShownOnViews().HasFlag(ViewsToShowHint.StampPlacement);

        public void UpdateTutorialShown() => GarvivikApplication.Current.PreferencesStorage.AddHintShownOnView(ViewsToShowHint.StampPlacement);

        /// <summary>
        /// Updates both the local field and the shared store, so a later PrepareCoreAsync starts
        /// from this choice.
        /// </summary>
        public void UpdateSelectedStampSetId(SelectableStampSetId selectedStampSetId)
        {
            _selectedStampSetId = selectedStampSetId;
            GarvivikApplication.Current.Calendar.StampSetSelection.UpdateSelectedStampSet(selectedStampSetId);
        }

        /// <summary>
        /// Runs on the thread pool. History returns the recently used stamps. Before preparation it
        /// returns an empty array. Otherwise it returns the matching set's stamps sorted by Id;
        /// First throws InvalidOperationException if no loaded set has that id.
        /// </summary>
        public Task<IReadOnlyList<GarvivikStamp>> GetStampsAsync(SelectableStampSetId selectableStampSetId)
            => Task.Run(() =>
            {
                if (selectableStampSetId.IsHistory)
                {
                    return GarvivikApplication.Current.Calendar.StampSetSelection.GetRecentlyUsedStamps();
                }

                if (StampSets == null)
                {
                    return Array.Empty<GarvivikStamp>();
                }

                return StampSets
                    .First(x => x.Id == selectableStampSetId.Id!.Value)
                    .Stamps.Values
                    .OrderBy(x => x.Id)
                    .ToArray();
            });

        /// <summary>
        /// Returns null, hidden by !, when the selected set has no stamps.
        /// </summary>
        public async Task<GarvivikStamp> GetFirstStampAsync()
        {
            var stamps = await GetStampsAsync(SelectedStampSetId);
            return stamps.FirstOrDefault()!;
        }

        public int GetSelectedPageInStampSet(SelectableStampSetId selectableStampSetId)
            => GarvivikApplication.Current.Calendar.StampSetSelection.GetSelectedPageInStampSet(selectableStampSetId);

        public void UpdateSelectedPageInStampSet(SelectableStampSetId selectableStampSetId, int page)
            => GarvivikApplication.Current.Calendar.StampSetSelection.UpdateSelectedPageInStampSet(selectableStampSetId, page);

        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public CreationState CreationState { get; set; } = null!;
        }

        [MessagePackObject]
        public class CreationState
        {
            [Key(0)]
            public bool IsAllday { get; set; }

            [Key(1)]
            public UserDateTime StartsAt { get; set; }

            [Key(2)]
            public UserDateTime EndsAt { get; set; }

            [Key(3)]
            public ScheduleEditViewModel.SerializableData? Schedule { get; set; }

            [Key(4)]
            public TaskEditViewModel.SerializableData? Task { get; set; }

            /// <summary>
            /// Marking it obsolete with error true makes direct calls a compile error, while
            /// MessagePack can still construct instances through reflection.
            /// </summary>
            [UsedImplicitly]
            [Obsolete("シリアライザー専用です。", true)]
            public CreationState()
            {
            }

            public CreationState(bool isAllday, UserDateTime startsAt, UserDateTime endsAt,
                                 ScheduleEditViewModel.SerializableData? schedule, TaskEditViewModel.SerializableData? task)
            {
                Schedule = schedule;
                Task = task;
                IsAllday = isAllday;
                StartsAt = startsAt;
                EndsAt = endsAt;
            }
        }

        [NotNull]
        public CalendarItemCreationViewModel.ICreationArgs GetCreationArgs(CalendarItemCreationViewModel.CreationType creationType)
        {
            // Requires preparation; before it this throws NullReferenceException.
            var saveState = _serializableData!.CreationState;

            // A saved schedule draft is resumed through ReturnFromStampPlacement; otherwise a
            // fresh editor is built from IsAllday and the start–end term. The flag is true only
            // when creationType is Schedule.
            ScheduleEditViewModel.ICreateEditorParameters scheduleEditorParameters =
                saveState.Schedule is { } schedule
                    ? new ScheduleEditViewModel.EditorParameters.ReturnFromStampPlacement(schedule,
                                                         creationType == CalendarItemCreationViewModel.CreationType.Schedule)
                    : new ScheduleEditViewModel.EditorParameters.Create(saveState.IsAllday,
                                                      new EditorScheduleTerm(saveState.StartsAt, saveState.EndsAt),
                                                      creationType == CalendarItemCreationViewModel.CreationType.Schedule);

            // Mirrors the schedule case for tasks: resume the saved draft, or start from the same
            // term. The flag is true only for Task.
            TaskEditViewModel.ICalendarItemCreationEditorParameters taskEditorParameters =
                saveState.Task is { } task
                    ? new TaskEditViewModel.EditorParameters.ReturnFromStampPlacement(task,
                                                    creationType == CalendarItemCreationViewModel.CreationType.Task)
                    : new TaskEditViewModel.EditorParameters.Create(saveState.IsAllday,
                                                                new EditorScheduleTerm(saveState.StartsAt, saveState.EndsAt),
                                                                creationType == CalendarItemCreationViewModel.CreationType.Task);

            // Both editor parameter sets are always passed, whichever creationType is chosen.
            return new CalendarItemCreationViewModel.CreationArgs.FromStampPlacement(creationType, scheduleEditorParameters, taskEditorParameters);
        }
    }
}
