/*
 * Creates a one-off Garvivik schedule. Enabling repetition swaps to
 * RoutineScheduleCreationProvider over the same Status. Saving creates the schedule with the stamp
 * held in Status, focuses the calendar on it and warns when its label is hidden.
 */
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        /// <summary>
        /// Garvivik スケジュール (not Routine) の作成プロバイダです．
        /// </summary>
        class GarvivikScheduleCreationProvider : GarvivikScheduleCreationProviderBase
        {
            public GarvivikScheduleCreationProvider([NotNull] ScheduleEditor editor, [NotNull] ICreationContext context) : base(editor, context)
            { }

            protected override LogicResult ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;
                if (parameters.IsEnabled)
                {
                    // Parameters are stored first so the routine provider finds them in Status.
                    RaiseProviderChanged(new RoutineScheduleCreationProvider(Editor, Context));
                }
                return LogicResult.Success();
            }

            /// <summary>
            /// No one-day check or routine shift is needed while repetition is off.
            /// </summary>
            protected override LogicResult ChangeDateTimesCore(bool isAllday, EditorScheduleTerm dateTimes)
            {
                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            protected override LogicResult ValidateCore() => GeneralValidator.ValidateSchedule(Status, Editor._displayTexts);

            protected override LogicResult<SaveResult> SaveCore(RoutineApplicableScope scope)
            {
                // 保存成功時に Label が外から変更されている場合があるので，
                // 該当のラベルについて「新しい予定を追加」について画面フォーカスの指定を行うため，事前に保存
                var savedLabel = Status.Label.Value;

                // A failed create returns a SaveResult whose RequireClose is false.
                var result = Schedule.Create(GetEditedSchedule(), Status.Stamp.Value);
                if (!result.IsSucceeded) return result.OfType<SaveResult>(new SaveResult(false));

                // Focus goes to the new id on the start date, under the label captured before
                // saving.
                GarvivikApplication.Current.CalendarItemFocus.FromScheduleCreation(
                    result.Data, Status.DateTimes.Value.StartsAt.Date, savedLabel);

                // Example: a label whose Settings.IsVisible is false still saves successfully,
                // with InvisibleScheduleAttention attached.
                return LogicResult.Success(new SaveResult(true))
                    .WithMessage(savedLabel.Settings.IsVisible ? null : Messages.InvisibleScheduleAttention);
            }
        }
    }
}
