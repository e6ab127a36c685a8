/*
 * Time-picker screen state that delegates entry and result handling to a SingleTimeEditor.
 * InitializeAsync packs the time, edit target and title into SerializableData and passes them to
 * PrepareAsync. PrepareCoreAsync then builds the editor from that data. GetSerializableData reads
 * the editor's result time and current target back out so the picker can be restored. Members
 * other than the constructor assume the editor has already been created.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class SingleTimePickerViewModel : MessagePackViewModelBase<SingleTimePickerViewModel.SerializableData>
    {
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public SingleTimePickerIntermediateData? IntermediateData { get; set; }

            [Key(1)]
            public string? Title { get; set; }
        }

        /// <summary>
        /// Assigned only in PrepareCoreAsync; reading any editor-backed member before that fails.
        /// </summary>
        private SingleTimeEditor _editor = null!;

        public IReadOnlyReactiveProperty<SingleTimeEditor.EditTarget> Target => _editor.Target;

        public string? TitleText => _editor.TimeTitle;

        public IReadOnlyReactiveProperty<string?> HoursText => _editor.HoursText;

        public IReadOnlyReactiveProperty<string?> MinutesText => _editor.MinutesText;

        public IObservable<SingleTimeEditor.Result> AutoCompleted => _editor.AutoCompleted;

        public SingleTimePickerViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        public Task InitializeAsync(UserTime userTime, SingleTimeEditor.EditTarget target, string title)
        {
            return PrepareAsync(new SerializableData
            {
                IntermediateData = new SingleTimePickerIntermediateData
                {
                    Time = userTime,
                    Target = target,
                },
                Title = title,
            });
        }

        /// <summary>
        /// Saving state goes through GetEditorResult, so it also completes any pending input in the
        /// editor.
        /// </summary>
        protected override SerializableData GetSerializableData()
        {
            if (_editor is null)
            {
                throw GetSaveStateBeforePreparedException();
            }

            var editorResult = GetEditorResult();
            var intermediateData = new SingleTimePickerIntermediateData
            {
                Time = editorResult.Time,
                Target = _editor.Target.Value,
            };

            return new SerializableData
            {
                IntermediateData = intermediateData,
                Title = TitleText,
            };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            // Title and IntermediateData are assumed non-null; InitializeAsync always sets both.
            var editor = SingleTimeEditor.Create(data.Title!, data.IntermediateData!.Time);
            editor.UpdateTarget(data.IntermediateData.Target);
            _editor = editor;

            return Task.CompletedTask;
        }

        public void InputTime(TimeKeyboardInput input)
        {
            _editor.InputTime(input);
        }

        public void UpdateTarget(SingleTimeEditor.EditTarget target)
        {
            _editor.UpdateTarget(target);
        }

        /// <summary>
        /// Completes pending input before reading, so the result reflects partially typed digits.
        /// </summary>
        public SingleTimeEditor.Result GetEditorResult()
        {
            _editor.CompleteIfNeeded();
            return _editor.GetResult();
        }
    }

    /// <summary>
    /// Serialized working state of the picker: the time and which part of it is being edited.
    /// </summary>
    [MessagePackObject]
    public class SingleTimePickerIntermediateData
    {
        [Key(0)]
        public UserTime Time { get; set; }

        [Key(1)]
        public SingleTimeEditor.EditTarget Target { get; set; }
    }
}
