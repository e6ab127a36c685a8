/*
 * Edits a stored one-off Garvivik schedule. Enabling repetition swaps to
 * ScheduleToRoutineScheduleEditProvider over the same Status. Saving validates, updates LoadedData
 * with a capture of Status and focuses the calendar on the unchanged id.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        class ScheduleEditProvider : GarvivikScheduleEditProviderBase<Schedule>
        {
            /// <summary>
            /// A single item has no occurrences to choose between.
            /// </summary>
            public override RoutineApplicableScopeOptions SelectableScopes
                => RoutineApplicableScopeOptions.NoSelection;

            public ScheduleEditProvider(ScheduleEditor editor, Schedule loadedData) : base(editor, loadedData)
            { }

            protected override LogicResult ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;
                // Stored before the swap so the conversion provider reads it from Status.
                if (parameters.IsEnabled)
                {
                    // 反映に必要な情報の転記は，Provider 間で共有された Status を使うため不要
                    RaiseProviderChanged(new ScheduleToRoutineScheduleEditProvider(Editor, LoadedData));
                }

                return LogicResult.Success();
            }

            protected override LogicResult ValidateCore()
            {
                if (Status.Routine.Value.IsEnabled) LogicResult.Failure();

                return base.ValidateCore();
            }

            protected override LogicResult<SaveResult> SaveCore(RoutineApplicableScope scope)
            {
                var validateResult = ValidateCore();
                if (!validateResult.IsSucceeded) return validateResult.OfType(new SaveResult(false));

                var parameters = GetEditedSchedule();
                // No scope is passed, and the scope argument goes unused.
                var result = LoadedData.Update(parameters);
                if (result.IsSucceeded)
                {
                    // The id does not change, so no id event is raised; only the focus moves.
                    GarvivikApplication.Current.CalendarItemFocus.FromScheduleEditing(
                        LoadedData.Id, Status.DateTimes.Value.StartsAt.Date, Status.Label.Value);
                }
                return result.OfType(new SaveResult(result.IsSucceeded));
            }
        }
    }
}
