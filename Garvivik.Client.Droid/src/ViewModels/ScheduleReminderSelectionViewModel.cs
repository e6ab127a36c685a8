/*
 * Tracks which schedule reminder margins are checked. PrepareCoreAsync turns the incoming
 * ReminderSelection list into a sorted set of mutable entries through the model. Update flips the
 * matching entry in place. GetReminderSelections converts the set back, and this is also what gets
 * saved as state. Positions used by GetReminderSelectionAt follow the set's sort order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Reminder;
using MessagePack;
using System.Collections.Immutable;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public class ScheduleReminderSelectionViewModel :
        MessagePackViewModelBase<ScheduleReminderSelectionViewModel.SerializableData>
    {
        public int ReminderSelectionCount => _reminderSelections.Count;

        public int EnabledReminderCount => _reminderSelections.Count(x => x.IsSelected);

        private readonly ScheduleReminderSelection _model = new ScheduleReminderSelection();
        /// <summary>
        /// Starts empty, so both counts are zero and lookups find nothing until PrepareCoreAsync
        /// has run.
        /// </summary>
        private ImmutableSortedSet<MutableReminderSelection> _reminderSelections =
            ImmutableSortedSet<MutableReminderSelection>.Empty;

        public ScheduleReminderSelectionViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        /// <summary>
        /// Builds one unchecked entry per selectable margin. Margins that compare equal collapse
        /// into one entry in the SortedSet.
        /// </summary>
        private static SortedSet<MutableReminderSelection> CreateDefaultSelections() =>
            new SortedSet<MutableReminderSelection>(
                ReminderHelper.SelectableScheduleMarginMinutes.Select(
                    x => new MutableReminderSelection(x, false)));

        public Task InitializeAsync(IReadOnlyList<ReminderSelection> reminders) =>
            PrepareAsync(new SerializableData
            {
                ReminderSelections = reminders,
            });

        protected override SerializableData GetSerializableData() => new SerializableData
        {
            ReminderSelections = GetReminderSelections(),
        };

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            // ToImmutableSortedSet drops entries that compare equal, so duplicate margins in the
            // input become one.
            _reminderSelections = _model.GetSelectables(data.ReminderSelections.ToImmutableSortedSet());

            return Task.CompletedTask;
        }

        public void Update(MarginMinutes marginMinutes, bool isChecked)
        {
            // The probe's IsSelected value does not matter for the lookup by margin. The found
            // entry is mutable, so the flag changes without rebuilding the immutable set.
            if (_reminderSelections.TryGetValue(new MutableReminderSelection(marginMinutes, false), out var x))
            {
                x.IsSelected = isChecked;
            }
            else
            {
                // A margin that is not in the set is only logged; nothing is added.
                Logger.Warn($"存在しない項目: {marginMinutes}");
            }
        }

        public IReadOnlyList<ReminderSelection> GetReminderSelections()
            => _reminderSelections.Select(x => x.ToReminderSelection()).ToArray();

        /// <summary>
        /// Index 0 is the first entry in sort order. A position outside the set throws.
        /// </summary>
        public MutableReminderSelection GetReminderSelectionAt(int position) => _reminderSelections.ElementAt(position);

        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public IReadOnlyList<ReminderSelection> ReminderSelections { get; set; }
        }
    }
}
