/*
 * Edits one changed occurrence of a repeating Garvivik schedule, or an independent one, by writing
 * into the editor's shared Status. When repetition is switched off, or an independent item is
 * stretched over more than one day, it asks the editor to swap in
 * AnomalyScheduleToScheduleProvider. That provider reads the same Status, so nothing has to be
 * copied. The scope options offered at save time depend on which of the repeat end date and the
 * start date differ from the loaded data. Saving validates again, writes through LoadedData.Update
 * with the chosen scope and reports the resulting routine id to the editor.
 */
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using System.Linq;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        class AnomalyScheduleEditProvider : GarvivikScheduleEditProviderBase<AnomalySchedule>
        {
            /// <summary>
            /// Offered when neither the repeat end date nor the start date differs from the loaded
            /// occurrence.
            /// </summary>
            static readonly RoutineApplicableScopeOptions _defaultSelectableScopes = RoutineApplicableScopeOptions.Any;

            /// <summary>
            /// Offered when the start date moved and the new start is still on or before the repeat
            /// end date, or the repeat has no end date.
            /// </summary>
            static readonly RoutineApplicableScopeOptions _dateModifiedBeforeOrInRepeatSelectableScopes =
                new RoutineApplicableScopeOptions(RoutineApplicableScope.Only, RoutineApplicableScope.After);

            /// <summary>
            /// Offered whenever the repeat end date differs from the loaded one, whatever happened
            /// to the start date.
            /// </summary>
            static readonly RoutineApplicableScopeOptions _repeatEndsOnModifiedSelectableScopes =
                new RoutineApplicableScopeOptions(RoutineApplicableScope.After);

            /// <summary>
            /// Checks run in this order: independent, repeat end changed, start date moved,
            /// otherwise Any. Example: loaded start on the 3rd, unchanged end on the 10th and a new
            /// start on the 12th give NoSelection. A new start on the 8th gives Only and After.
            /// </summary>
            public override RoutineApplicableScopeOptions SelectableScopes =>
                // 独立者はドラッグの変更のみで使われるため，NoSelection で問題ない
                IsIndependent
                    ? RoutineApplicableScopeOptions.NoSelection
                    : (LoadedData.GetRoutineParameters().RepeatEndsOn != Status.Routine.Value.RepeatEndsOn)
                    ? _repeatEndsOnModifiedSelectableScopes
                    : LoadedData.Term.StartsAt.Date != Status.DateTimes.Value.StartsAt.Date
                        ? (Status.Routine.Value.RepeatEndsOn == null
                            || Status.DateTimes.Value.StartsAt.Date <= Status.Routine.Value.RepeatEndsOn)
                            ? _dateModifiedBeforeOrInRepeatSelectableScopes
                            : RoutineApplicableScopeOptions.NoSelection
                        // この if 文は繰り返し例外「のみ」の状態では「誤差内」と判定されないことを利用している
                        : _defaultSelectableScopes;

            public bool IsIndependent => LoadedData.IsIndependent;

            /// <summary>
            /// Independent items also count as dirty when the routine parameters differ from the
            /// loaded ones. For other items only the base field comparison decides.
            /// </summary>
            protected override bool IsScheduleDirty
                => (LoadedData.IsIndependent && !Status.Routine.Value.IsSameParameters(LoadedData.GetRoutineParameters()))
                    || base.IsScheduleDirty;

            public AnomalyScheduleEditProvider(ScheduleEditor editor, AnomalySchedule loadedData)
                : base(editor, loadedData)
            { }

            protected override LogicResult ChangeRoutineCore(RoutineParameters parameters)
            {
                // Independent items refuse routine changes. GetCanChangeRoutineCore already
                // reports the reason for them, so ChangeRoutine normally stops before this line.
                if (IsIndependent) return LogicResult.Failure();

                // Written before the swap so the conversion provider finds the new parameters in
                // the shared Status.
                Status.Routine.Value = parameters;
                if (!parameters.IsEnabled)
                {
                    // 反映に必要な情報の転記は，Provider 間で共有された Status を使うため不要
                    RaiseProviderChanged(new AnomalyScheduleToScheduleProvider(Editor, LoadedData));
                }

                return LogicResult.Success();
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, EditorScheduleTerm dateTimes)
            {
                // This provider never keeps a multi-day term: it either writes the term and hands
                // over to the conversion provider, or refuses it.
                if (!EditorHelper.IsSameDay(dateTimes))
                {
                    if (IsIndependent)
                    {
                        // 変更後が繰り返しじゃ無くに日付が異なる場合は，独立に切り替え
                        Status.IsAllday.Value = isAllday;
                        Status.DateTimes.Value = dateTimes;

                        RaiseProviderChanged(new AnomalyScheduleToScheduleProvider(Editor, LoadedData));
                        return LogicResult.Success();
                    }

                    // Non-independent occurrences must stay on one day, and Status keeps its old
                    // term.
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                // Same-day terms go through the base, which shifts the routine start when
                // repetition is on and the start date moved.
                return base.ChangeDateTimesCore(isAllday, dateTimes);
            }

            protected override LogicResult GetCanChangeRoutineCore()
                => IsIndependent
                    ? LogicResult.Failure(Messages.IndependentCannotChangeRoutineAttention)
                    : base.GetCanChangeRoutineCore();

            protected override LogicResult ValidateCore()
            {
                // An occurrence that is not independent must keep repetition enabled to pass.
                if (!IsIndependent && !Status.Routine.Value.IsEnabled) return LogicResult.Failure();

                if (!LoadedData.IsIndependent)
                {
                    // Rejects a changed repeat end date combined with moving the start date past
                    // that new end. Example: loaded start on the 5th, end changed to the 8th and
                    // start moved to the 10th fails. Moving the start to the 7th passes this
                    // check.
                    if (Status.Routine.Value.RepeatEndsOn != LoadedData.GetRoutineParameters().RepeatEndsOn
                        // 現在の日付より前に EndsOn を設定した
                        && Status.DateTimes.Value.StartsAt.Date != LoadedData.Term.StartsAt.Date
                        && Status.DateTimes.Value.StartsAt.Date > Status.Routine.Value.RepeatEndsOn)
                    {
                        return LogicResult.Failure(Messages.CannotChangeOnSameTimeAttention);
                    }
                }

                return base.ValidateCore();
            }

            protected override LogicResult<SaveResult> SaveCore(RoutineApplicableScope scope)
            {
                var result = Update(scope);
                // Data is null when validation failed or Update produced no id, and then no id
                // event is raised.
                if (result.Data != null)
                {
                    // The returned routine id is reported with repeat order 0.
                    Editor.InvokeIdChanged(result.IsSucceeded, new ScheduleFamilyId(result.Data.Value, new RepeatOrder(0)));
                }
                // RequireClose follows IsSucceeded.
                return result.OfType(new SaveResult(result.IsSucceeded));
            }

            LogicResult<ClientRoutineId?> Update(RoutineApplicableScope scope)
            {
                // Validation is repeated at save time. On failure the null id makes SaveCore skip
                // the id event.
                var result = ValidateCore();
                if (!result.IsSucceeded) return result.OfType<ClientRoutineId?>(default);

                var parameters = GetEditedSchedule();
                // The edited fields are taken from Status as they are now and applied with the
                // chosen scope.
                return LoadedData.Update(scope, parameters);
            }
        }
    }
}
