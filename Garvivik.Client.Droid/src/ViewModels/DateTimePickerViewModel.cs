/*
 * Wraps a date-time editor domain object as a view model whose picker state can be saved and
 * restored with MessagePack. Both InitializeAsync overloads build a SerializableData and pass it
 * to PrepareAsync, which leads to PrepareCoreAsync creating the editor. With no intermediate data
 * the editor is created undefined; otherwise it is created from the stored start, end, all-day
 * flag and target. The reactive properties and update methods all forward to that editor, so they
 * can only be used after preparation. Saving reads the editor's current result back into the same
 * serializable shape.
 */
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using MessagePack;
using System;
using DateTimeEditor = Garvivik.Client.Logics.Domains.DateTimeEditor;

namespace Garvivik.Client.Droid.ViewModels
{
    public class DateTimePickerViewModel : MessagePackViewModelBase<DateTimePickerViewModel.SerializableData>
    {
        /// <summary>
        /// Null until PrepareCoreAsync runs; the forwarding properties and methods dereference it
        /// without a check.
        /// </summary>
        private Garvivik.Client.Logics.Domains.DateTimeEditor _editor;
        
        public IReadOnlyReactiveProperty<UserDate> StartDate => _editor.StartDate;
        public IReadOnlyReactiveProperty<UserDate> EndDate => _editor.EndDate;
        public IReadOnlyReactiveProperty<bool> IsAllday => _editor.IsAllday;
        public IReadOnlyReactiveProperty<Garvivik.Client.Logics.Domains.DateTimeEditor.EditTarget> Target => _editor.Target;
        public IReadOnlyReactiveProperty<string> StartHoursText => _editor.StartHoursText;
        public IReadOnlyReactiveProperty<string> StartMinutesText => _editor.StartMinutesText;
        public IReadOnlyReactiveProperty<string> EndHoursText => _editor.EndHoursText;
        public IReadOnlyReactiveProperty<string> EndMinutesText => _editor.EndMinutesText;
        public IObservable<Garvivik.Client.Logics.Domains.DateTimeEditor.Result> AutoCompleted => _editor.AutoCompleted;

        /// <summary>
        /// Compares EditTarget by its underlying value. EndDate, and any member with a higher
        /// value, selects the end date; any lower member selects the start date. Reordering the
        /// enum therefore changes which day the calendar shows.
        /// </summary>
        public UserDate CalendarTargetDay => Target.Value >= Garvivik.Client.Logics.Domains.DateTimeEditor.EditTarget.EndDate ? EndDate.Value : StartDate.Value;

        /// <summary>
        /// Set only in PrepareCoreAsync, and written back by GetSerializableData so it survives a
        /// restore.
        /// </summary>
        public bool CanChooseUndefined { get; private set; }

        public DateTimePickerViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        /// <summary>
        /// Null intermediate data makes PrepareCoreAsync create an undefined editor, with no start
        /// or end.
        /// </summary>
        public Task InitializeAsync(bool canChooseUndefined)
        {
            var serializableData = new SerializableData
            {
                IntermediateData = null,
                CanChooseUndefined = canChooseUndefined
            };
            return PrepareAsync(serializableData);
        }

        public Task InitializeAsync(bool isAllday, UserDateTime startsAt, UserDateTime endsAt, DateTimeEditor.EditTarget target, bool canChooseUndefined)
        {
            var serializableData = new SerializableData
            {
                IntermediateData = new DateTimePickerIntermediateData
                {
                    StartDate = startsAt,
                    EndDate = endsAt,
                    IsAllDay = isAllday,
                    Target = target
                },
                CanChooseUndefined = canChooseUndefined
            };
            return PrepareAsync(serializableData);
        }

        /// <summary>
        /// Goes through GetEditorResult, so saving state also runs CompleteIfNeeded on the editor.
        /// The target is read from the editor's reactive property.
        /// </summary>
        protected override SerializableData GetSerializableData()
        {
            if (_editor == null)
            {
                throw GetSaveStateBeforePreparedException();
            }
            var data = GetEditorResult();
            var intermediateData = new DateTimePickerIntermediateData
            {
                StartDate = data.StartsAt,
                EndDate = data.EndsAt,
                IsAllDay = data.IsAllday,
                Target = _editor.Target.Value,
            };
            var serializableData = new SerializableData
            {
                IntermediateData = intermediateData,
                CanChooseUndefined = CanChooseUndefined
            };
            return serializableData;
        }

        /// <summary>
        /// Chooses the editor factory by whether intermediate data exists. The work is synchronous,
        /// so it returns an already completed task.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data)
        {
            _editor = data.IntermediateData == null
                ? Garvivik.Client.Logics.Domains.DateTimeEditor.CreateUndefined()
                : Garvivik.Client.Logics.Domains.DateTimeEditor.CreateDefined(data.IntermediateData.IsAllDay, data.IntermediateData.StartDate, data.IntermediateData.EndDate, data.IntermediateData.Target);

            CanChooseUndefined = data.CanChooseUndefined;
            return Task.CompletedTask;
        }

        public void UpdateStartDate(UserDate userDate)
        {
            _editor.UpdateStartDate(userDate, true);
        }

        public void UpdateEndDate(UserDate userDate)
        {
            _editor.UpdateEndDate(userDate, true);
        }

        public void InputTime(TimeKeyboardInput input)
        {
            _editor.InputTime(input);
        }

        public void UpdateIsAllDay(bool isAllDay)
        {
            _editor.UpdateIsAllday(isAllDay);
        }

        public void UpdateTarget(Garvivik.Client.Logics.Domains.DateTimeEditor.EditTarget target)
        {
            _editor.UpdateTarget(target);
        }

        /// <summary>
        /// CompleteIfNeeded runs before GetResult, so the returned result reflects the editor after
        /// that step.
        /// </summary>
        public Garvivik.Client.Logics.Domains.DateTimeEditor.Result GetEditorResult()
        {
            _editor.CompleteIfNeeded();
            return _editor.GetResult();
        }

        /// <summary>
        /// Keys are integers, so the Key numbers are the serialized layout. Changing or reusing
        /// them breaks reading state saved earlier.
        /// </summary>
        [MessagePackObject(keyAsPropertyName: false)]
        public class SerializableData
        {
            [Key(0)]
            public DateTimePickerIntermediateData IntermediateData { get; set; }
            [Key(1)]
            public bool CanChooseUndefined { get; set; }
        }
    }

    /// <summary>
    /// Same integer-key layout rule as SerializableData applies here.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: false)]
    public class DateTimePickerIntermediateData
    {
        [Key(0)]
        public UserDateTime StartDate { get; set; }
        [Key(1)]
        public UserDateTime EndDate { get; set; }
        [Key(2)]
        public bool IsAllDay { get; set; }
        [Key(3)]
        public Garvivik.Client.Logics.Domains.DateTimeEditor.EditTarget Target { get; set; }
    }
}
