/*
 * Edits one occurrence of a stored repeating Garvivik schedule. The scopes offered at save time
 * depend on whether the repeat end date or the start date differ from the loaded ones. Dirtiness
 * includes the routine parameters, and terms must fit one day. Switching repetition off swaps to
 * RoutineScheduleToScheduleProvider over the same Status. Saving validates, updates through
 * LoadedData.Update with the chosen scope and reports a changed family id to the editor.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        class RoutineScheduleEditProvider : GarvivikScheduleEditProviderBase<RoutineScheduleItem>
        {
            static readonly RoutineApplicableScopeOptions _defaultSelectableScopes = RoutineApplicableScopeOptions.Any;

            static readonly RoutineApplicableScopeOptions _dateModifiedBeforeOrInRepeatSelectableScopes =
                new RoutineApplicableScopeOptions(RoutineApplicableScope.Only, RoutineApplicableScope.After);

            static readonly RoutineApplicableScopeOptions _repeatEndsOnModifiedSelectableScopes =
                new RoutineApplicableScopeOptions(RoutineApplicableScope.After);

            /// <summary>
            /// Same rules as the anomaly edit provider, without the independent case. Example: an
            /// unchanged end date, a loaded start on the 3rd and a new start on the 4th with no
            /// repeat end give Only and After.
            /// </summary>
            public override RoutineApplicableScopeOptions SelectableScopes =>
                (LoadedData.GetRoutineParameters().RepeatEndsOn != Status.Routine.Value.RepeatEndsOn)
                    ? _repeatEndsOnModifiedSelectableScopes
                    : LoadedData.Term.StartsAt.Date != Status.DateTimes.Value.StartsAt.Date
                        ? (Status.Routine.Value.RepeatEndsOn == null
                            || Status.DateTimes.Value.StartsAt.Date <= Status.Routine.Value.RepeatEndsOn)
                            ? _dateModifiedBeforeOrInRepeatSelectableScopes
                            : RoutineApplicableScopeOptions.NoSelection
                        : _defaultSelectableScopes;

            /// <summary>
            /// Routine parameters are compared first, then the base fields.
            /// </summary>
            protected override bool IsScheduleDirty => !Status.Routine.Value.IsSameParameters(LoadedData.GetRoutineParameters())
                                                       || base.IsScheduleDirty;

            public RoutineScheduleEditProvider(ScheduleEditor editor, RoutineScheduleItem loadedData)
                : base(editor, loadedData)
            { }

            protected override LogicResult ChangeRoutineCore(RoutineParameters parameters)
            {
                // Stored before the swap so the conversion provider reads it from Status.
                Status.Routine.Value = parameters;
                if (!parameters.IsEnabled)
                {
                    // 反映に必要な情報の転記は，Provider 間で共有された Status を使うため不要
                    RaiseProviderChanged(new RoutineScheduleToScheduleProvider(Editor, LoadedData));
                }

                return LogicResult.Success();
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, EditorScheduleTerm dateTimes)
            {
                // Multi-day terms are refused before the routine start is shifted.
                if (!EditorHelper.IsSameDay(dateTimes)) return LogicResult.Failure(Messages.RoutineDifferentDateAttention);

                return base.ChangeDateTimesCore(isAllday, dateTimes);
            }

            protected override LogicResult ValidateCore()
            {
                if (!Status.Routine.Value.IsEnabled) LogicResult.Failure();

                // Example: loaded start on the 5th, repeat end changed to the 8th and start moved
                // to the 10th fails.
                if (Status.Routine.Value.RepeatEndsOn != LoadedData.GetRoutineParameters().RepeatEndsOn
                    // 現在の日付より前に EndsOn を設定した
                    && Status.DateTimes.Value.StartsAt.Date != LoadedData.Term.StartsAt.Date
                    && Status.DateTimes.Value.StartsAt.Date > Status.Routine.Value.RepeatEndsOn)
                {
                    return LogicResult.Failure(Messages.CannotChangeOnSameTimeAttention);
                }

                return base.ValidateCore();
            }

            protected override LogicResult<SaveResult> SaveCore(RoutineApplicableScope scope)
            {
                var result = Update(scope);

                // 繰り返し予定は ID が変わることがある
                if (result.Data.Type != ScheduleFamilyType.Anomaly
                    || LoadedData.RoutineId != result.Data.Value.Cast(ClientObjectId.Routine))
                {
                    // The id event is skipped only when the result is an anomaly of the loaded
                    // routine. Any other type or routine id is reported together with IsSucceeded.
                    Editor.InvokeIdChanged(result.IsSucceeded, result.Data);
                }

                return result.OfType(new SaveResult(result.IsSucceeded));
            }

            LogicResult<ScheduleFamilyId> Update(RoutineApplicableScope scope)
            {
                // Built first so that a failed validation still returns the loaded family id.
                var scheduleFamilyId = new ScheduleFamilyId(LoadedData.RoutineId, LoadedData.RepeatOrder);
                var validateResult = ValidateCore();
                if (!validateResult.IsSucceeded) return validateResult.OfType(scheduleFamilyId);

                var parameters = GetEditedSchedule();
                // The scope from the save object decides how far the change applies.
                return LoadedData.Update(scope, parameters);
            }
        }
    }
}
