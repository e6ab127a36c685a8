/*
 * The creator for the chosen external calendar's type is taken from Context and bound to the
 * shared Status. Properties, routine permission, validation and saving are all delegated to it.
 * The term and routine are written to Status here, and the one-day rule for repetition is waived
 * when the creator allows it. Moving to another external calendar of the same type only replaces
 * Status.Calendar, while another type builds a fresh provider with that type's creator. Moving to
 * a Garvivik calendar also takes that calendar's label from InboxCalendarLabelByCalendarId and may
 * disable repetition before the swap.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    partial class ScheduleEditor
    {
        /// <summary>
        /// Creates an item in an external calendar through a per-type creator from the context.
        /// Switching to a Garvivik calendar swaps back to a Garvivik creation provider.
        /// </summary>
        class ExternalScheduleCreationProvider : CreationProviderBase
        {
            /// <summary>
            /// Chosen once in the constructor. A change of external type replaces the whole
            /// provider rather than this field.
            /// </summary>
            private readonly IExternalScheduleCreator _externalEditor;

            public override ScheduleEditProperties AvailableProperties => _externalEditor.AvailableProperties;

            protected override CalendarType CalendarType => CalendarType.External;

            public ExternalScheduleCreationProvider([NotNull] ScheduleEditor editor, [NotNull] ICreationContext context, IWritableExternalCalendar calendar)
                : base(editor, context)
            {
                // The dictionary indexer throws for a missing type, so the callers shown check
                // ContainsKey before constructing this provider.
                _externalEditor = context.ExternalScheduleEditors[calendar.ExternalCalendarType];
                // Bound to the shared Status so the creator sees the edits made through the
                // editor.
                _externalEditor.Initialize(Status);
            }


            /// <summary>
            /// Stored without a provider swap. ChangeRoutine has already asked the creator through
            /// GetCanChangeRoutineCore.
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
                if (Status.Routine.Value.IsEnabled
                    && !_externalEditor.AllowDifferentDateRoutine
                    && !EditorHelper.IsSameDay(dateTimes))
                {
                    return LogicResult.Failure(Messages.RoutineDifferentDateAttention);
                }

                // Runs before the term is written, since it reads the old start date from Status.
                UpdateRoutineIfDateChanged(dateTimes);

                Status.IsAllday.Value = isAllday;
                Status.DateTimes.Value = dateTimes;
                return LogicResult.Success();
            }

            /// <summary>
            /// Always allowed, because ChangeCalendarCore decides per target.
            /// </summary>
            protected override LogicResult GetCanChangeCalendarCore() => LogicResult.Success();

            protected override LogicResult ChangeCalendarCore(CalendarType type, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> id)
            {
                switch (type)
                {
                    case CalendarType.Garvivik:
                    {
                        // こちらに来ることはないはずだが，もしそうなっても対応はしておく
                        var calendarId = id.Cast(ClientObjectId.Calendar);
                        // A missing or non-writable Garvivik calendar fails and leaves Status
                        // unchanged.
                        if (GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos
                                .GetValueOrDefault(calendarId) is IWritableCalendar calendar)
                        {
                            Status.Calendar.Value = calendar;
                            // A Garvivik item needs a label of its own calendar, so the label
                            // stored for the target calendar id is used.
                            Status.Label.Value = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelByCalendarId[calendarId];

                            if (Status.Routine.Value.IsEnabled && !EditorHelper.IsSameDay(Status.DateTimes.Value))
                            {
                                // 繰り返し予定のエディタは一日内で終わることを前提にしているため、一日をまたぐ場合は繰り返しは無効にしておく
                                Status.Routine.Value = RoutineParameters.Disable;
                            }
                            // Chosen after repetition may have been disabled above, so a multi-day
                            // term always lands in the one-off creation provider.
                            RaiseProviderChanged(!Status.Routine.Value.IsEnabled
                                ? new GarvivikScheduleCreationProvider(Editor, Context)
                                : (ProviderBase)new RoutineScheduleCreationProvider(Editor, Context));
                            return LogicResult.Success();
                        }

                        return LogicResult.Failure();
                    }
                    case CalendarType.External:
                    {
                        // こっちがメイン
                        var externalCalendarId = id.Cast(ClientObjectId.ExternalCalendar);
                        // The target must exist as a writable external calendar and have a creator
                        // for its type.
                        if (GarvivikApplication.Current.Calendar.CalendarSetItems.TryGetExternalCalendar<IWritableExternalCalendar>(externalCalendarId)
                            is var externalCalendar
                            && externalCalendar != null
                            && Context.ExternalScheduleEditors.ContainsKey(externalCalendar.ExternalCalendarType))
                        {
                            // Only the calendar changes while the external type stays the same. A
                            // different external type gets a new provider with its own creator.
                            var previousType = (Status.Calendar.Value as IWritableExternalCalendar)?.ExternalCalendarType;
                            Status.Calendar.Value = externalCalendar;
                            // Example: moving between two calendars of the same external type
                            // keeps this provider and creator. previousType is null when Status
                            // held no external calendar, so a provider is then always rebuilt.
                            if (previousType != externalCalendar.ExternalCalendarType)
                            {
                                RaiseProviderChanged(new ExternalScheduleCreationProvider(Editor, Context, externalCalendar));
                            }
                            return LogicResult.Success();
                        }

                        return LogicResult.Failure();
                    }
                    default:
                        // Unknown types are logged and refused.
                        Logger.Warn($"未知の {nameof(CalendarType)} '{type}' が指定されました。");
                        return LogicResult.Failure();
                }
            }

            /// <summary>
            /// External items have no Garvivik labels, so label queries always fail.
            /// </summary>
            protected override LogicResult<ClientCalendarId> GetCanChangeLabelCore() => LogicResult.Failure<ClientCalendarId>();

            /// <summary>
            /// Always refused, matching GetCanChangeLabelCore.
            /// </summary>
            protected override LogicResult ChangeLabelCore(ClientCalendarLabelDefinitionId id) => LogicResult.Failure();

            protected override LogicResult GetCanChangeRoutineCore() => _externalEditor.GetCanChangeRoutine();

            protected override LogicResult ValidateCore() => _externalEditor.Validate();

            protected override LogicResult<SaveResult> SaveCore(RoutineApplicableScope scope)
            {
                // The scope is not passed on to the creator.
                var result = _externalEditor.Save();
                // Focus moves to the created item only on success with a key, and visibility comes
                // from the creator's result.
                if (result.IsSucceeded && result.Data?.Key != null)
                {
                    GarvivikApplication.Current.CalendarItemFocus.FromScheduleCreation(
                        result.Data.Key.Value, Status.DateTimes.Value.StartsAt.Date, result.Data.IsVisible);
                }
                // The creator's result data becomes the SaveResult, so the creator decides
                // RequireClose.
                return result.OfType<SaveResult>(result.Data);
            }
        }
    }
}
