/*
 * Handles an anomaly occurrence that is being turned into a plain schedule, either because its
 * repetition was switched off or because an independent occurrence was stretched over more than
 * one day. Enabling repetition again, or giving an independent item a one-day term, swaps back to
 * AnomalyScheduleEditProvider over the same Status. Saving validates, converts through
 * LoadedData.ConvertToSchedule with the chosen scope, reports the new schedule id and focuses the
 * calendar on it.
 */
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        class AnomalyScheduleToScheduleProvider : GarvivikScheduleConvertProviderBase<AnomalySchedule>
        {
            static readonly RoutineApplicableScopeOptions _defaultSelectableScopes = RoutineApplicableScopeOptions.Any;

            /// <summary>
            /// Independent items offer no scope choice, and all others may use any scope.
            /// </summary>
            public override RoutineApplicableScopeOptions SelectableScopes
                => LoadedData.IsIndependent ? RoutineApplicableScopeOptions.NoSelection : _defaultSelectableScopes;

            public AnomalyScheduleToScheduleProvider(ScheduleEditor editor, AnomalySchedule loadedData)
                : base(editor, loadedData)
            { }

            protected override LogicResult ChangeRoutineCore(RoutineParameters parameters)
            {
                // Independent items refuse routine changes, matching GetCanChangeRoutineCore.
                if (LoadedData.IsIndependent) return LogicResult.Failure();

                Status.Routine.Value = parameters;
                // Parameters are stored first so the edit provider reads them from Status after
                // the swap.
                if (parameters.IsEnabled)
                {
                    RaiseProviderChanged(new AnomalyScheduleEditProvider(Editor, LoadedData));
                }

                return LogicResult.Success();
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, EditorScheduleTerm dateTimes)
            {
                // 変更後が独立のとき，指定された情報で変更を適用するだけで良い．
                if (LoadedData.IsIndependent && EditorHelper.IsSameDay(dateTimes))
                {
                    Status.IsAllday.Value = isAllday;
                    Status.DateTimes.Value = dateTimes;
                    // The term fits one day again, so editing returns to the anomaly edit
                    // provider.
                    RaiseProviderChanged(new AnomalyScheduleEditProvider(Editor, LoadedData));
                    return LogicResult.Success();
                }

                // Other cases are written by the base and keep this provider, including a
                // multi-day term for an independent item.
                return base.ChangeDateTimesCore(isAllday, dateTimes);
            }


            protected override LogicResult GetCanChangeRoutineCore()
                => LoadedData.IsIndependent
                    ? LogicResult.Failure(Messages.IndependentCannotChangeRoutineAttention)
                    : base.GetCanChangeRoutineCore();

            // ValidateCore 時に，終了日の検査をする必要はない．
            // 変更点として，「終了日の変更」と「通常の編集」に分けて考える必要があるが，
            // 両者の置換は誤差の範囲内であり，かつ，この置換で保存しないのは「編集日以外の繰り返し例外」の場合である．
            // そのため，置換後の値を保存するときには問題ないと言える．


            protected override LogicResult<SaveResult> SaveCore(RoutineApplicableScope scope)
            {
                var result = Update(scope);
                // Data is null after a failed validation or an empty conversion, and then no id
                // event is raised.
                if (result.Data != null)
                {
                    // The new id is a plain schedule id with no repeat order.
                    Editor.InvokeIdChanged(result.IsSucceeded, new ScheduleFamilyId(result.Data.Value));
                }
                // Focus moves to the new schedule only on success with an id, using the date and
                // label now in Status.
                if (result.IsSucceeded)
                {
                    if (result.Data != null)
                    {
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
                // Validation comes from the conversion base.
                var result = ValidateCore();
                if (!result.IsSucceeded) return result.OfType<ClientScheduleId?>(default);

                var parameters = GetEditedSchedule();
                // Status is captured once and converted with the chosen scope.
                return LoadedData.ConvertToSchedule(scope, parameters);
            }
        }
    }
}
