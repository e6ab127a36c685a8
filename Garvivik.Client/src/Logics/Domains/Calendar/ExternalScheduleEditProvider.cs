/*
 * Edits an existing external item through an IExternalScheduleEditor bound to the editor's Status.
 * Dirty checks, scope options, routine and calendar permission, validation and saving are all
 * delegated to it. Only the term, the routine and a move to another external calendar are written
 * here, and labels, templates and history are always refused. ScheduleEditor.Edit passes a null
 * status for this provider, so Status starts as a default instance before the external editor is
 * initialized with it.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        class ExternalScheduleEditProvider : ProviderBase
        {
            private readonly IExternalScheduleEditor _externalEditor;

            public override bool IsEdit => true;
            protected override CalendarType CalendarType => CalendarType.External;

            public override ScheduleEditProperties AvailableProperties => _externalEditor.AvailableProperties;
            public override RoutineApplicableScopeOptions SelectableScopes => _externalEditor.SelectableScopes;

            protected override bool IsScheduleDirty => _externalEditor.IsScheduleDirty;
            protected override bool IsAttachmentDirty => _externalEditor.IsAttachmentDirty;

            public ExternalScheduleEditProvider(ScheduleEditor editor, IExternalScheduleEditor externalEditor) : base(editor)
            {
                _externalEditor = externalEditor;
                // Bound here so the external editor works on the same Status instance the editor
                // exposes.
                _externalEditor.Initialize(Status);
            }


            /// <summary>
            /// There is no provider swap: the external editor handles repeating and one-off items
            /// alike.
            /// </summary>
            protected override LogicResult ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;
                return LogicResult.Success();
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, EditorScheduleTerm dateTimes)
            {
                // 編集中が繰り返しを適用していて，異なる日付の間にあるとき，
                // エディタ側が AllowDifferentDateRoutine を明示的に指定しない限り受け入れない
                if (!_externalEditor.AllowDifferentDateRoutine
                    && (Status.Routine.Value.IsEnabled && !EditorHelper.IsSameDay(dateTimes)))
                {
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                // The routine start is shifted before the new term is written, so the old start
                // date can still be read. ChangeRoutine asks the external editor first, and the
                // routine start stays put if it refuses.
                var oldTerm = Status.DateTimes.Value;
                if (oldTerm.StartsAt.Date != dateTimes.StartsAt.Date)
                {
                    var newRoutine = Status.Routine.Value.Clone();
                    newRoutine.Update(oldTerm.StartsAt.Date, dateTimes.StartsAt.Date);
                    ChangeRoutine(newRoutine);
                }

                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            protected override LogicResult GetCanChangeCalendarCore() => _externalEditor.GetCanChangeCalendar();

            protected override LogicResult ChangeCalendarCore(CalendarType type, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> id)
            {
                // Garvivik targets are refused, so an external item stays external.
                if (type != CalendarType.External) return LogicResult.Failure();

                var externalCalendarId = id.Cast(ClientObjectId.ExternalCalendar);

                // The external editor may veto the target before it is looked up.
                var validateResult = _externalEditor.ValidateUpdateCalendar(externalCalendarId);
                if (!validateResult.IsSucceeded) return validateResult;

                var calendar = GarvivikApplication.Current.Calendar.CalendarSetItems.TryGetExternalCalendar<IWritableExternalCalendar>(externalCalendarId);

                // A calendar that is missing or not writable fails even after the veto check
                // passed.
                if (calendar == null) return LogicResult.Failure();

                // Only Status changes: the provider and the external editor stay, unlike in the
                // external creation provider.
                Status.Calendar.Value = calendar;

                return LogicResult.Success();
            }

            protected override LogicResult<ClientCalendarId> GetCanChangeLabelCore() => LogicResult.Failure<ClientCalendarId>();

            protected override LogicResult ChangeLabelCore(ClientCalendarLabelDefinitionId id) => LogicResult.Failure();

            protected override LogicResult GetCanChangeRoutineCore() => _externalEditor.GetCanChangeRoutine();

            protected override LogicResult ApplyTemplateCore(ScheduleTemplateItem template) => LogicResult.Failure();

            protected override LogicResult ApplyHistoryCore(ScheduleHistoryItemBase history) => LogicResult.Failure();

            protected override LogicResult ValidateCore() => _externalEditor.Validate();

            protected override LogicResult<SaveResult> SaveCore(RoutineApplicableScope scope)
            {
                // The scope chosen through RequestSave is passed through.
                var result = _externalEditor.Save(scope);
                // Focus moves to the edited item only on success with a key.
                if (result.IsSucceeded && result.Data?.Key != null)
                {
                    GarvivikApplication.Current.CalendarItemFocus.FromScheduleEditing(
                        result.Data.Key.Value, Status.DateTimes.Value.StartsAt.Date, result.Data.IsVisible);
                }
                return result.OfType<SaveResult>(result.Data);
            }
        }
    }
}
