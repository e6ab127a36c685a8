/*
 * Holds the state of a routine edit screen: a date, the routine parameters and the earliest
 * selectable date. InitializeAsync packs its arguments into SerializableData, and PrepareAsync
 * passes that to PrepareCoreAsync, which copies the fields in. GetSerializableData saves the same
 * fields back and throws if called before preparing. ChangeRepeatEndsOn and SetIntermediateData
 * change the held wrapper object, so they must run after preparing.
 */
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class RoutineEditViewModel : MessagePackViewModelBase<RoutineEditViewModel.SerializableData>
    {
        /// <summary>
        /// Null until PrepareCoreAsync runs. While it is null, DueDate and RoutineParameters return
        /// null.
        /// </summary>
        private RoutineEditIntermediateData _intermediateDate;

        public UserDate Date { get; private set; }
        /// <summary>
        /// Null either before preparing or when the parameters have no end date.
        /// </summary>
        public UserDate? DueDate => _intermediateDate?.Parameters.RepeatEndsOn;
        public RoutineParameters RoutineParameters => _intermediateDate?.Parameters;
        public UserDate MinimumSelectionDate { get; private set; }

        public RoutineEditViewModel(IViewStateLifecycle lifecycle) : base(lifecycle) { }

        public Task InitializeAsync(
            UserDate date,
            RoutineParameters parameters,
            UserDate minimumSelectionDate
        ) => PrepareAsync(new SerializableData
        {
            Date = date,
            IntermediateDate = new RoutineEditIntermediateData { Parameters = parameters },
            MinimumSelectionDate = minimumSelectionDate,
        });

        protected override SerializableData GetSerializableData()
        {
            if (_intermediateDate == null) throw GetSaveStateBeforePreparedException();

            return new SerializableData
            {
                Date = Date,
                IntermediateDate = _intermediateDate,
                MinimumSelectionDate = MinimumSelectionDate,
            };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            // Keeps the deserialized wrapper itself, so later edits through ChangeRepeatEndsOn and
            // SetIntermediateData show up in the next saved state.
            _intermediateDate = data.IntermediateDate;
            Date = data.Date;
            MinimumSelectionDate = data.MinimumSelectionDate;
            return Task.CompletedTask;
        }

        public void ChangeRepeatEndsOn(UserDate? date)
        {
            // Changes the current Parameters object in place rather than replacing it. This needs
            // a prepared wrapper, because _intermediateDate is dereferenced directly.
            _intermediateDate.Parameters.RepeatEndsOn = date;
        }

        public void SetIntermediateData(RoutineParameters parameters)
        {
            // Swaps in a whole new parameter object. After this, DueDate and RoutineParameters
            // read from the new object.
            _intermediateDate.Parameters = parameters;
        }

        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public UserDate Date { get; set; }
            [Key(1)]
            public RoutineEditIntermediateData IntermediateDate { get; set; }
            [Key(2)]
            public UserDate MinimumSelectionDate { get; set; }
        }

        /// <summary>
        /// Wraps the parameters so the view model can replace them while the saved state keeps
        /// pointing at the same holder.
        /// </summary>
        [MessagePackObject]
        public class RoutineEditIntermediateData
        {
            [Key(0)]
            public RoutineParameters Parameters { get; set; }
        }
    }
}
