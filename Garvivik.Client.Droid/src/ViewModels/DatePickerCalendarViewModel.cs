/*
 * Date picker state: eight options are packed into SerializableData under keys 0 to 7.
 * InitializeAsync packs its arguments and goes through PrepareAsync. PrepareCoreAsync copies each
 * field onto the matching property, and GetSerializableData packs the current properties back so a
 * restored picker gets the same options.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MessagePack;
using Nito.AsyncEx;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;
namespace Garvivik.Client.Droid.ViewModels
{
    public class DatePickerCalendarViewModel : MessagePackViewModelBase<DatePickerCalendarViewModel.SerializableData>
    {
        /// <summary>
        /// The integer keys identify fields in saved state, so renumbering or reusing them breaks
        /// restoring earlier data. A new option needs a new key and a matching line in each of the
        /// three copy methods.
        /// </summary>
        [MessagePackObject(false)]
        public class SerializableData
        {
            [Key(0)]
            public bool CanComplete { get; set; }

            [Key(1)]
            public bool CanChooseUnconfigured { get; set; }

            [Key(2)]
            public UserDate? SelectedDate { get; set; }

            [Key(3)]
            public bool CanMoveYears { get; set; }

            [Key(4)]
            public UserDate? FocusedDate { get; set; }

            [Key(5)]
            public bool CanSelectAnyDay { get; set; }

            [Key(6)]
            public IReadOnlyList<UserDate> IndicatedDates { get; set; }

            [Key(7)]
            public UserDate SelectableTermStart { get; set; }
        }

        public bool CanComplete { get; private set; }
        public bool CanChooseUnconfigured { get; private set; }
        /// <summary>
        /// This is the only property with a public setter, so a selection made by the view is what
        /// gets saved. The other properties change only through preparation.
        /// </summary>
        public UserDate? SelectedDate { get; set; }
        public bool CanMoveYears { get; private set; }
        public UserDate? FocusedDate { get; private set; }
        public bool CanSelectAnyDay { get; private set; }
        /// <summary>
        /// The list is assigned by reference in both directions, with no copy made in this class.
        /// </summary>
        public IReadOnlyList<UserDate> IndicatedDates { get; private set; }
        public UserDate SelectableTermStart { get; private set; }

        public DatePickerCalendarViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        public Task InitializeAsync(bool canComplete, bool canChooseUnconfigured, UserDate? selectedDate, bool canMoveYears, UserDate? focusedDate, bool canSelectAnyDay, IReadOnlyList<UserDate> indicatedDates, UserDate selectableTermStart)
        {
            // Every argument maps one-to-one onto a SerializableData field of the same name.
            // Nullable dates may be null, meaning nothing is selected or focused.
            return PrepareAsync(new SerializableData() { CanComplete = canComplete, CanChooseUnconfigured = canChooseUnconfigured, SelectedDate = selectedDate, CanMoveYears = canMoveYears, FocusedDate = focusedDate, CanSelectAnyDay = canSelectAnyDay, IndicatedDates = indicatedDates, SelectableTermStart = selectableTermStart });
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData() { CanComplete = CanComplete, CanChooseUnconfigured = CanChooseUnconfigured, SelectedDate = SelectedDate, CanMoveYears = CanMoveYears, FocusedDate = FocusedDate, CanSelectAnyDay = CanSelectAnyDay, IndicatedDates = IndicatedDates, SelectableTermStart = SelectableTermStart };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            CanComplete = data.CanComplete;
            CanChooseUnconfigured = data.CanChooseUnconfigured;
            // A null saved value clears any earlier selection rather than keeping it.
            SelectedDate = data.SelectedDate;
            CanMoveYears = data.CanMoveYears;
            FocusedDate = data.FocusedDate;
            CanSelectAnyDay = data.CanSelectAnyDay;
            IndicatedDates = data.IndicatedDates;
            SelectableTermStart = data.SelectableTermStart;

            return Task.CompletedTask;
        }
    }
}
