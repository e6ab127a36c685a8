/*
 * Holds the state of a time-range picker: an all-day flag, a start and end time, and which of the
 * two is being edited. The editing itself lives in a RangedTimeEditor that PrepareCoreAsync builds
 * from RangedTimePickerIntermediateData, both after InitializeAsync and on restore. Every property
 * and input method forwards to that editor and fails if called before preparation. Saving state
 * asks the editor for its result and stores it back in the same intermediate shape.
 */
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;
using System.Threading.Tasks;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Reactive;
using MessagePack;
using System;

namespace Garvivik.Client.Droid.ViewModels
{
    public class RangedTimePickerViewModel : MessagePackViewModelBase<RangedTimePickerViewModel.SerializableData>
    {
        private RangedTimeEditor? _editor;

        /// <summary>
        /// Each property dereferences the editor, so reading any of them before preparation throws.
        /// </summary>
        public IReadOnlyReactiveProperty<bool>? IsAllday => _editor!.IsAllday;
        public IReadOnlyReactiveProperty<RangedTimeEditor.EditTarget>? Target => _editor!.Target;
        public IReadOnlyReactiveProperty<string>? StartHoursText => _editor!.StartHoursText;
        public IReadOnlyReactiveProperty<string>? StartMinutesText => _editor!.StartMinutesText;
        public IReadOnlyReactiveProperty<string>? EndHoursText => _editor!.EndHoursText;
        public IReadOnlyReactiveProperty<string>? EndMinutesText => _editor!.EndMinutesText;
        public IObservable<RangedTimeEditor.Result>? AutoCompleted => _editor!.AutoCompleted;

        public RangedTimePickerViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        public Task InitializeAsync(bool isAllday,
            UserTime startsTime, UserTime endsTime, RangedTimeEditor.EditTarget target)
        {
            var data = new SerializableData {
                IntermediateData = new RangedTimePickerIntermediateData {
                    StartTime = startsTime,
                    EndTime = endsTime,
                    IsAllday = isAllday,
                    Target = target,
                }
            };
            return PrepareAsync(data);
        }

        protected override SerializableData GetSerializableData()
        {
            // This check raises the dedicated not-prepared exception instead of a null dereference
            // inside GetEditorResult.
            if (_editor == null) {
                throw GetSaveStateBeforePreparedException();
            }

            // GetEditorResult completes any pending input first, so saving state also commits a
            // half-typed time into the editor.
            var result = GetEditorResult();
            // Target comes from the editor's current Target, not from the result.
            var intermediateData = new RangedTimePickerIntermediateData {
                StartTime = result.StartTime,
                EndTime = result.EndTime,
                IsAllday = result.IsAllday,
                Target = _editor.Target.Value,
            };
            return new SerializableData { IntermediateData = intermediateData };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            // A fresh editor is built from the stored values each time, so a restored picker
            // starts from the last saved result.
            _editor = RangedTimeEditor.CreateDefined(
                data.IntermediateData.IsAllday,
                data.IntermediateData.StartTime, data.IntermediateData.EndTime,
                data.IntermediateData.Target
            );
            return Task.CompletedTask;
        }

        public void InputTime(TimeKeyboardInput input)
        {
            _editor!.InputTime(input);
        }

        public void UpdateIsAllDay(bool isAllDay)
        {
            _editor!.UpdateIsAllday(isAllDay);
        }

        public void UpdateTarget(RangedTimeEditor.EditTarget target)
        {
            _editor!.UpdateTarget(target);
        }

        public RangedTimeEditor.Result GetEditorResult()
        {
            // CompleteIfNeeded runs before GetResult so that the result reflects pending input;
            // this makes the call change the editor rather than only read it.
            _editor!.CompleteIfNeeded();
            return _editor.GetResult();
        }

        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public RangedTimePickerIntermediateData IntermediateData { get; set; } = default!;
        }
    }

    /// <summary>
    /// Plain data carrier. Keys 0 to 3 fix the MessagePack array order, so reordering them changes
    /// the saved format.
    /// </summary>
    [MessagePackObject]
    public class RangedTimePickerIntermediateData
    {
        [Key(0)] public UserTime StartTime { get; set; }
        [Key(1)] public UserTime EndTime { get; set; }
        [Key(2)] public bool IsAllday { get; set; }
        [Key(3)] public RangedTimeEditor.EditTarget Target { get; set; }
    }
}
