/*
 * Keeps the reminder choices for an all-day event as a sorted set of mutable entries that a list
 * screen can read by position and toggle. InitializeAsync hands a plain list to the base
 * PrepareAsync, PrepareCoreAsync rebuilds the set from that data, and GetSerializableData turns
 * the set back into the same shape, so saving and restoring go through one format. AddOrUpdate
 * swaps entries in place, and a fixed cap limits how many may be selected at once.
 */
using MessagePack;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Client.Logics.Procedures.Reminder;

namespace Garvivik.Client.Droid.ViewModels
{
    public class AlldayReminderSelectionViewModel : MessagePackViewModelBase<AlldayReminderSelectionViewModel.SerializableData>
    {
        /// <summary>
        /// Upper bound checked only by CanMakeReminderSelected; AddOrUpdate does not enforce it.
        /// </summary>
        const int _maxSelectableCount = 10;
        public int ReminderSelectionCount => _reminderSelections.Count;

        public int EnabledReminderCount => _reminderSelections.Count(x => x.IsSelected);

        /// <summary>
        /// Order, and which entries count as duplicates, come from MutableReminderSelection's
        /// comparison, so positions follow that order rather than insertion order.
        /// </summary>
        SortedSet<MutableReminderSelection> _reminderSelections = new SortedSet<MutableReminderSelection>();

        public AlldayReminderSelectionViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        public Task InitializeAsync(IReadOnlyList<ReminderSelection> reminders)
        {
            return PrepareAsync(new SerializableData { ReminderSelections = reminders });
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData { ReminderSelections = GetReminderSelections() };
        }

        /// <summary>
        /// Replaces the whole set, so any entries added before restoring are dropped.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data)
        {
            this._reminderSelections = new SortedSet<MutableReminderSelection>(
                data.ReminderSelections.Select(x => new MutableReminderSelection(x)));
            return Task.CompletedTask;
        }

        public void AddOrUpdate(MarginMinutes marginMinutes, bool isChecked)
        {
            var selection = new MutableReminderSelection(marginMinutes, isChecked);
            // SortedSet.Add ignores an item that compares equal to one already present, so the old
            // entry is removed first; otherwise a changed checked state would be lost.
            _reminderSelections.Remove(selection);
            _reminderSelections.Add(selection);
        }

        public IReadOnlyList<ReminderSelection> GetReminderSelections()
        {
            // Copies to an array so callers get a snapshot that later AddOrUpdate calls do not
            // change.
            return _reminderSelections.Select(x => x.ToReminderSelection()).ToArray();
        }

        public MutableReminderSelection GetReminderSelectionAt(int position)
        {
            // ElementAt walks the set in sort order each call; a position outside 0..Count-1
            // throws.
            return _reminderSelections.ElementAt(position);
        }

        public bool CanMakeReminderSelected()
        {
            // With the cap of ten, nine selected gives true and ten gives false.
            return EnabledReminderCount < _maxSelectableCount;
        }
        
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public IReadOnlyList<ReminderSelection> ReminderSelections { get; set; }
        }
    }
}
