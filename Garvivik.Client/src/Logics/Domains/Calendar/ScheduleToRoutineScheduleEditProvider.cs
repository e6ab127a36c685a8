/*
 * Handles a stored one-off schedule after repetition was switched on, saving it as a new repeating
 * schedule. Terms must stay on one day, and switching repetition off swaps back to
 * ScheduleEditProvider over the same Status. Saving validates, converts through
 * LoadedData.ConvertToRoutine and reports the new routine id with repeat order 0.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        class ScheduleToRoutineScheduleEditProvider : GarvivikScheduleConvertProviderBase<Schedule>
        {
            // 繰り返し予定自体が任意のスケジュールをバラバラにした繰り返し予定であり，
            // 変更は繰り返し例外として扱われるため，まとめて編集機能はない
            public override RoutineApplicableScopeOptions SelectableScopes
                => RoutineApplicableScopeOptions.NoSelection;

            public ScheduleToRoutineScheduleEditProvider(ScheduleEditor editor, Schedule loadedData)
                : base(editor, loadedData)
            { }

            protected override LogicResult ChangeRoutineCore(RoutineParameters parameters)
            {
                // Stored before any swap so the other provider reads it from Status.
                Status.Routine.Value = parameters;
                if (!parameters.IsEnabled)
                {
                    // 反映に必要な情報の転記は，Provider 間で共有された Status を使うため不要
                    RaiseProviderChanged(new ScheduleEditProvider(Editor, LoadedData));
                }

                return LogicResult.Success();
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, EditorScheduleTerm dateTimes)
            {
                // Status is unchanged when the term spans days.
                if (!EditorHelper.IsSameDay(dateTimes)) return LogicResult.Failure(Messages.RoutineDifferentDateAttention);

                // The base shifts the routine start when the start date moved, since repetition is
                // on here.
                return base.ChangeDateTimesCore(isAllday, dateTimes);
            }

            protected override LogicResult<SaveResult> SaveCore(RoutineApplicableScope scope)
            {
                // The scope goes unused by the conversion.
                var result = Update();
                // Data is null after a failed validation or when the conversion returns no id.
                if (result.Data != null)
                {
                    Editor.InvokeIdChanged(result.IsSucceeded, new ScheduleFamilyId(result.Data.Value, new RepeatOrder(0)));
                }
                return result.OfType(new SaveResult(result.IsSucceeded));
            }

            LogicResult<ClientRoutineId?> Update()
            {
                var result = ValidateCore();
                if (!result.IsSucceeded) return result.OfType<ClientRoutineId?>(default);

                var parameters = GetEditedSchedule();
                // The captured Status becomes the new routine's data.
                return LoadedData.ConvertToRoutine(parameters);
            }
        }
    }
}
