/*
 * Holds an all-day reminder form and turns it into a margin in minutes. The form is a sorted set
 * of selectable dates plus a time of day. SelectedDate merges the IsSelected streams of all dates,
 * and each new selection clears the rest. State is saved through SerializableData. On restore,
 * PrepareCoreAsync selects the stored date again and sets the stored time.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Procedures.Reminder;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class AlldayReminderCreationViewModel : MessagePackViewModelBase<AlldayReminderCreationViewModel.SerializableData>
    {
        public ImmutableSortedSet<AlldayReminderCreation.SelectableDates> SelectableDates { get; }
        public ReactiveProperty<UserTime> Time { get; }
        public IReadOnlyReactiveProperty<int> SelectedDate { get; }

        public AlldayReminderCreationViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            var model = new AlldayReminderCreation();

            SelectableDates = model.GetSelectableDates();
            Time = new ReactiveProperty<UserTime>(model.InitialTime);
            // Each date's IsSelected stream is filtered to true values and mapped to its Date,
            // then merged into one stream of newly chosen dates. The starting value is the date
            // selected when the set is built; First throws if none is.
            SelectedDate = SelectableDates
                .Select(x => x.IsSelected.Where(y => y).Select(_ => x.Date))
                .Merge()
                .Do(selectedDate =>
                {
                    // Setting the others to false does not loop back into this stream, because the
                    // filter above passes only true values.
                    foreach (var x in SelectableDates.Where(x => x.Date != selectedDate))
                    {
                        x.IsSelected.Value = false;
                    }
                })
                .ToReadOnlyReactiveProperty(SelectableDates.First(x => x.IsSelected.Value).Date);
        }

        public Task InitializeAsync() => PrepareAsync(new SerializableData
        {
            Date = SelectedDate.Value,
            Time = Time.Value,
        });

        protected override SerializableData GetSerializableData()
            => new SerializableData
            {
                Date = SelectedDate.Value,
                Time = Time.Value,
            };

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            // The probe carries IsSelected false only so the set's comparer can find the stored
            // entry for that date. Setting the entry to true fires the stream above, which clears
            // the other dates. An unknown date leaves the current selection unchanged.
            if (SelectableDates.TryGetValue(new AlldayReminderCreation.SelectableDates(data.Date, false),
                    out var selectableDates)) selectableDates.IsSelected.Value = true;

            Time.Value = data.Time;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Whole days are added to the minutes left from Time to the end of the day. For example,
        /// with a 24-hour OneDay, date 1 at 18:00 gives 1440 + (86400 - 64800) / 60 = 1800.
        /// Leftover seconds are dropped by the integer division.
        /// </summary>
        public MarginMinutes GetMarginMinutes() => new MarginMinutes(1440 * SelectedDate.Value + (UserTime.OneDay.Seconds - Time.Value.Seconds) / 60);

        public static (int Date, UserTime Time) FromMarginMinutes(MarginMinutes marginMinutes)
        {
            // Subtracting 1 first keeps exact day multiples on the earlier day. For example, 1440
            // gives date 0 and time 0, which round-trips through GetMarginMinutes.
            var minutes = MarginMinutes.UnsafeGetValue(marginMinutes);
            // The reverse split; for example 1800 gives date 1 and 18:00 (1080 minutes).
            return ((minutes - 1) / 1440, new UserTime((1439 - (minutes - 1) % 1440) * 60));
        }

        /// <summary>
        /// The Key numbers fix the field positions in saved state, so changing them breaks
        /// restoring earlier data.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public int Date { get; set; }

            [Key(1)]
            public UserTime Time { get; set; }
        }
    }
}
