/*
 * Backs an editor for a schedule template, new or existing, by wrapping a ScheduleTemplateEditor
 * and exposing its reactive properties to the view. Saving view state copies the editor's current
 * fields into IntermediateData alongside the template id. Preparing builds a fresh editor from the
 * id, replays any saved fields into it, and swaps it in, disposing the previous editor. SaveAsync
 * returns a failure and UpdateLabelAsync does nothing while no editor exists. It also lists
 * existing calendar labels and creates new ones through a separate CalendarLabelEdit.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class ScheduleTemplateEditViewModel : MessagePackViewModelBase<ScheduleTemplateEditViewModel.SerializableData>
    {
        /// <summary>
        /// A null Id means a new template; IntermediateData is null when InitializeAsync starts the
        /// screen and is filled only when state is saved.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public ClientScheduleTemplateId? Id { get; set; }

            [Key(1)]
            public IntermediateData IntermediateData { get; set; }
        }

        [MessagePackObject]
        public class IntermediateData
        {
            /// <summary>
            /// The Key numbers fix the serialized layout, so renumbering or reusing one makes
            /// previously saved state load into the wrong fields.
            /// </summary>
            [Key(0)]
            public string ScheduleTitle { get; set; }

            [Key(1)]
            public UserTime StartTime { get; set; }

            [Key(2)]
            public UserTime EndTime { get; set; }

            [Key(3)]
            public bool IsAllday { get; set; }

            [Key(4)]
            public string Comment { get; set; }

            [Key(5)]
            public string Location { get; set; }

            [Key(6)]
            public ClientCalendarLabelDefinitionId? LabelId { get; set; }

            [Key(7)]
            public IReadOnlyList<ReminderSelection> AlldayReminders { get; set; }
            
            [Key(8)]
            public IReadOnlyList<ReminderSelection> PeriodReminders { get; set; }
            
            /// <summary>
            /// Copies each editor property's current value; the reminder sets fit the IReadOnlyList
            /// properties because ImmutableSortedSet implements IReadOnlyList.
            /// </summary>
            public static IntermediateData FromEditor(ScheduleTemplateEditor editor)
            {
                return new IntermediateData
                {
                    ScheduleTitle = editor.ScheduleTitle.Value,
                    StartTime     = editor.StartTime.Value,
                    EndTime       = editor.EndTime.Value,
                    IsAllday      = editor.IsAllDay.Value,
                    Comment       = editor.Comment.Value,
                    Location      = editor.Location.Value,
                    LabelId       = editor.LabelDefinitionId.Value,
                    AlldayReminders = editor.AllDayReminders.Value,
                    PeriodReminders = editor.PeriodReminders.Value
                };
            }

            public void RestoreToEditor(ScheduleTemplateEditor editor)
            {
                editor.ScheduleTitle.Value  = ScheduleTitle;
                editor.IsAllDay.Value       = IsAllday;
                editor.StartTime.Value      = StartTime;
                editor.EndTime.Value        = EndTime;
                editor.Comment.Value        = Comment;
                editor.Location.Value       = Location;
                // Deserialized lists are turned back into sorted sets; a null saved list would
                // make ToImmutableSortedSet throw.
                editor.AllDayReminders.Value = AlldayReminders.ToImmutableSortedSet();
                editor.PeriodReminders.Value = PeriodReminders.ToImmutableSortedSet();
                // The label is applied through UpdateLabel rather than by assigning a Value, the
                // same way the view model's own label methods change it.
                editor.UpdateLabel(LabelId);
            }
        }

        /// <summary>
        /// Null until PrepareCoreAsync runs and again after Dispose; CanSave, IsAllday,
        /// UpdateLabelAsync and SaveAsync tolerate that, while the other editor-backed members
        /// dereference it directly.
        /// </summary>
        private ScheduleTemplateEditor _editor;
        /// <summary>
        /// Taken from the prepared data; null means a new template, which is what IsEdit reports.
        /// </summary>
        private ClientScheduleTemplateId? _id;

        /// <summary>
        /// Yields null rather than a property before preparation.
        /// </summary>
        public IReadOnlyReactiveProperty<bool> CanSave => _editor?.CanSave;

        public bool IsDirty => _editor.IsDirty;

        public bool IsEdit => _id.HasValue;

        public ReactiveProperty<string> ScheduleTitle => _editor.ScheduleTitle;
        
        public ReactiveProperty<UserTime> StartTime => _editor.StartTime;

        public ReactiveProperty<UserTime> EndTime => _editor.EndTime;

        public ReactiveProperty<bool> IsAllday => _editor?.IsAllDay;

        public ReactiveProperty<string> Comment => _editor.Comment;

        public ReactiveProperty<string> Location => _editor.Location;

        public IReadOnlyReactiveProperty<ClientCalendarLabelDefinitionId?> LabelDefinitionId => _editor.LabelDefinitionId;

        public IReadOnlyReactiveProperty<string> LabelName => _editor.LabelName;

        public IReadOnlyReactiveProperty<Color> LabelColor => _editor.LabelColor;
        
        public ReactiveProperty<ImmutableSortedSet<ReminderSelection>> AlldayReminders => _editor.AllDayReminders;
        
        public ReactiveProperty<ImmutableSortedSet<ReminderSelection>> PeriodReminders => _editor.PeriodReminders;

        public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> Reminders => _editor.Reminders;
        
        public ScheduleTemplateEditViewModel(IViewStateLifecycle lifecycle) : base(lifecycle) { }

        public Task InitializeAsync(ClientScheduleTemplateId? id) =>
            PrepareAsync(new SerializableData { Id = id });

        public Task UpdateLabelAsync(ClientCalendarLabelDefinitionId? id) =>
            Task.Run(() => _editor?.UpdateLabel(id));

        /// <summary>
        /// Without an editor this returns LogicResult.Failure() instead of throwing.
        /// </summary>
        public Task<LogicResult> SaveAsync() => Task.Run(() => _editor?.Save() ?? LogicResult.Failure());

        /// <summary>
        /// Throws before preparation because there is no editor to copy; afterwards it pairs the id
        /// with a snapshot of the current field values.
        /// </summary>
        protected override SerializableData GetSerializableData()
        {
            if (_editor == null)
                throw GetSaveStateBeforePreparedException();

            return new SerializableData
            {
                Id = _id,
                IntermediateData = IntermediateData.FromEditor(_editor)
            };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            // The id is stored before the profiled work, so IsEdit already reflects the new data
            // while the editor is being built.
            _id = data.Id;

            return ProfilerHelper.Run(() =>
            {
                // A non-null id constructs an editor for that existing template; otherwise a blank
                // editor is created.
                var editor = data.Id != null
                    ? new ScheduleTemplateEditor(data.Id.Value)
                    : new ScheduleTemplateEditor();
                
                // Saved fields are replayed only when restoring view state; on a first open there
                // is no IntermediateData, so the editor keeps the values its constructor produced.
                data.IntermediateData?.RestoreToEditor(editor);
                
                // The new editor is fully built before the swap, and any editor from an earlier
                // preparation is disposed rather than left alive.
                _editor?.Dispose();
                _editor = editor;
            }, ProfilerSession);
        }

        protected override void Dispose(bool disposing)
        {
            // The editor is disposed after base cleanup and then cleared, so the null-checked
            // members see no editor afterwards.
            base.Dispose(disposing);

            _editor?.Dispose();
            _editor = null;
        }

        public IReadOnlyList<ICalendarItemSource> GetCalendarLabels()
        {
            // Takes every provider that is an IComplexCalendarItemProvider, flattens their sources
            // in each provider's order, keeps only CalendarLabel instances and copies them into an
            // array.
            return GarvivikApplication.Current.Calendar.CalendarSetItems.Providers.OfType<IComplexCalendarItemProvider>()
               .SelectMany(prov => prov.GetOrderedSources()).OfType<CalendarLabel>().ToArray();
        }

        /// <summary>
        /// Uses a throwaway CalendarLabelEdit, constructed with null and initialized, only to read
        /// the colour it would propose and the colours already in use.
        /// </summary>
        public Task<(Color LabelColor, IReadOnlyList<Color> UsedColors)> GetLabelColorForCreationAsync() =>
            Task.Run(() =>
            {
                var editor = new CalendarLabelEdit(null);
                editor.Initialize();
                return (editor.InitialColor, editor.GetUsedCalendarLabelColors().ToArray()
                   as IReadOnlyList<Color>);
            });

        /// <summary>
        /// Fills a separate CalendarLabelEdit with the name and colour after Initialize and returns
        /// its Save result; the template's label is not changed here, so the new id has to be
        /// applied through UpdateLabel or UpdateLabelAsync.
        /// </summary>
        public Task<LogicResult<ClientCalendarLabelDefinitionId>> CreateCalendarLabelAsync(string name, Color color) =>
            Task.Run(() =>
            {
                var editor = new CalendarLabelEdit(null);
                editor.Initialize();
                editor.CurrentName.Value  = name;
                editor.CurrentColor.Value = color;
                return editor.Save();
            });

        public void UpdateLabel(ClientCalendarLabelDefinitionId id)
        {
            // Unlike UpdateLabelAsync, this runs on the caller's thread, takes a non-null id and
            // throws if no editor exists.
            _editor.UpdateLabel(id);
        }
    }
}
