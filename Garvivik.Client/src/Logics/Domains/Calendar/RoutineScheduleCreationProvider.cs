/*
 * Moving the term to another day also shifts the routine start date to follow it. Saving creates
 * the routine through RoutineSchedule.Create, focuses the calendar on it and warns when the label
 * is hidden.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        /// <summary>
        /// Creates a repeating Garvivik schedule. Terms must stay within one day. Disabling
        /// repetition swaps to the one-off creation provider.
        /// </summary>
        class RoutineScheduleCreationProvider : GarvivikScheduleCreationProviderBase
        {
            public RoutineScheduleCreationProvider([NotNull] ScheduleEditor editor, [NotNull] ICreationContext context) : base(editor, context)
            { }

            protected override LogicResult ChangeRoutineCore(RoutineParameters parameters)
            {
                Status.Routine.Value = parameters;
                if (!parameters.IsEnabled)
                {
                    RaiseProviderChanged(new GarvivikScheduleCreationProvider(Editor, Context));
                }
                return LogicResult.Success();
            }

            protected override LogicResult ChangeDateTimesCore(bool isAllday, EditorScheduleTerm dateTimes)
            {
                // Status is unchanged when the term spans days.
                if (!EditorHelper.IsSameDay(dateTimes)) return LogicResult.Failure(Messages.RoutineDifferentDateAttention);

                // Runs before the term is written, since the old start is read from Status.
                UpdateRoutineIfDateChanged(dateTimes);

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

                // Any stamp that is not a StandaloneStamp is passed as null.
                var result = RoutineSchedule.Create(GetEditedSchedule(), Status.Stamp.Value as StandaloneStamp);
                if (!result.IsSucceeded) return result.OfType<SaveResult>(new SaveResult(false));

                // Focus uses the label captured before Create.
                GarvivikApplication.Current.CalendarItemFocus.FromScheduleCreation(
                    result.Data, Status.DateTimes.Value.StartsAt.Date, savedLabel);

                // A hidden label still counts as success; only the message differs.
                return LogicResult.Success(new SaveResult(true))
                    .WithMessage(savedLabel.Settings.IsVisible ? null : Messages.InvisibleScheduleAttention);
            }
        }
    }
}
