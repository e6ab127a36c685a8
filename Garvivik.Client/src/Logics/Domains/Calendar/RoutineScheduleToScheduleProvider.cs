/*
 * Handles an occurrence of a repeating schedule after its repetition was switched off, saving it
 * as a plain schedule. Enabling repetition again swaps back to RoutineScheduleEditProvider over
 * the same Status. Saving validates, converts through LoadedData.ConvertToSchedule with the chosen
 * scope, reports the new schedule id and focuses the calendar on it.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        class RoutineScheduleToScheduleProvider : GarvivikScheduleConvertProviderBase<RoutineScheduleItem>
        {
            /// <summary>
            /// Any scope may be chosen for the conversion.
            /// </summary>
            public override RoutineApplicableScopeOptions SelectableScopes
                => RoutineApplicableScopeOptions.Any;

            public RoutineScheduleToScheduleProvider(ScheduleEditor editor, RoutineScheduleItem loadedData)
                : base(editor, loadedData)
            { }

            protected override LogicResult ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;
                // Stored first so the edit provider reads it after the swap.
                if (parameters.IsEnabled)
                {
                    // 反映に必要な情報の転記は，Provider 間で共有された Status を使うため不要
                    RaiseProviderChanged(new RoutineScheduleEditProvider(Editor, LoadedData));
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
                var result = Update(scope);
                // Data is null after a failed validation or an empty conversion, and then no id
                // event is raised.
                if (result.Data != null)
                {
                    // A plain schedule id with no repeat order.
                    Editor.InvokeIdChanged(result.IsSucceeded, new ScheduleFamilyId(result.Data.Value));
                }
                if (result.IsSucceeded)
                {
                    if (result.Data != null)
                    {
                        // Focus moves only on success with an id, using the date and label in
                        // Status.
                        GarvivikApplication.Current.CalendarItemFocus.FromScheduleEditing(
                            result.Data.Value,
                            Status.DateTimes.Value.StartsAt.Date,
                            Status.Label.Value);
                    }
                }
                return result.OfType(new SaveResult(result.IsSucceeded));
            }

            LogicResult<ClientScheduleId?> Update(RoutineApplicableScope scope)
            {
                var result = ValidateCore();
                if (!result.IsSucceeded) return result.OfType<ClientScheduleId?>(default);

                var parameters = GetEditedSchedule();
                // Status is captured once and converted with the chosen scope.
                return LoadedData.ConvertToSchedule(scope, parameters);
            }
        }
    }
}
