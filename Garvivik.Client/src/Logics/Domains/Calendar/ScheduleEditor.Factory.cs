using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public partial class ScheduleEditor
    {
        /// <summary>
        /// カレンダや表示任意に基づいて予定のエディタを作成します．
        /// </summary>
        /// <param name="isAllday"></param>
        /// <param name="term"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static ScheduleEditor Create(bool isAllday, EditorScheduleTerm term, ICreationParameters parameters)
            => Create(new ScheduleEditStatus(isAllday, term), parameters);

        /// <summary>
        /// カレンダや表示任意に基づいて予定のエディタを作成します．
        /// </summary>
        /// <param name="sourceStamp"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static ScheduleEditor Create(Stamp sourceStamp, ICreationParameters parameters)
            => Create(new ScheduleEditStatus(sourceStamp), parameters);

        /// <summary>
        /// Fills in a calendar and label when the status has none, or has a Garvivik calendar
        /// without a label. The provider is then chosen from the final calendar and routine state.
        /// </summary>
        internal static ScheduleEditor Create(ScheduleEditStatus status, ICreationParameters parameters)
        {
            if (status.Calendar.Value == null
                || (status.Calendar.Value.CalendarType == CalendarType.Garvivik
                    && status.Label.Value == null))
            {
                // A stamp-attached schedule always gets a Garvivik calendar. The external default
                // applies only when there is no stamp.
                var hasStamp = status.Stamp.Value != null;
                switch (GarvivikApplication.Current.UserContext.UserPreference.DefaultCalendarType.Value)
                {
                    // When no usable external calendar exists this falls back to the Inbox
                    // calendar with its label.
                    case CalendarType.External when !hasStamp:
                    {
                        (status.Calendar.Value, status.Label.Value)
                            = GetExternalCalendarOrDefault(null, parameters.ExternalScheduleEditors.Keys);
                        break;
                    }
                    default:
                    {
                        (status.Calendar.Value, status.Label.Value) = GetGarvivikCalendarOrDefault(null, hasStamp);
                        break;
                    }
                }
            }
            // Provider choice order: external calendar first, then non-repeating Garvivik, then
            // repeating Garvivik. Status is read through x because it is set in the constructor.
            return new ScheduleEditor(status, parameters)
                .WithProvider(x => x._status.Calendar.Value is IWritableExternalCalendar c
                    ? (ProviderBase)new ExternalScheduleCreationProvider(x, parameters, c)
                    : !x._status.Routine.Value.IsEnabled
                        ? new GarvivikScheduleCreationProvider(x, parameters)
                        : (ProviderBase)new RoutineScheduleCreationProvider(x, parameters));
        }

        /// <summary>
        /// カレンダや表示任意に基づいて予定のエディタを作成します．
        /// </summary>
        /// <param name="isAllday"></param>
        /// <param name="term"></param>
        /// <param name="title"></param>
        /// <param name="location"></param>
        /// <param name="comment"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static ScheduleEditor Create(
            bool isAllday, EditorScheduleTerm term,
            string title, string location, string comment,
            ICreationParameters parameters)
        {
            // Null arguments keep the defaults of the new status, so an empty string overwrites a
            // default but null never does.
            var status = new ScheduleEditStatus(isAllday, term);

            if (title != null) status.Title.Value = title;
            if (location != null) status.Location.Value = location;
            if (comment != null) status.Comment.Value = comment;

            // Calendar defaults are resolved after the text is set. Create does not touch title,
            // location or comment.
            var result = Create(status, parameters);

            // Detail opens only for prefilled detail fields. A title alone keeps the compact view.
            if (location != null || comment != null)
            {
                result.ShowDetail.Value = true;
            }

            return result;
        }



        /// <summary>
        /// Returns a writable Garvivik calendar and a label that belongs to it. Missing labels or
        /// calendars fall back to the Inbox pair, so the result is never mismatched.
        /// </summary>
        static (IWritableCalendar, CalendarLabel) GetGarvivikCalendarOrDefault(
            CalendarLabel label,
            bool hasStamp)
        {
            // Garvivik カレンダのとき
            if (label == null)
            {
                // Stamp-attached schedules use a separate default label preference.
                var definitionId = hasStamp
                    ? GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference.StampSchedule
                    : GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference.Schedule;
                label = GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarLabels.GetValueOrDefault(definitionId);
                if (label == null)
                {
                    Logger.Warn(
                        $"指定されたラベル '{definitionId}' が見つかりませんでした" +
                        $" (Inbox にフォールバックされます)。");
                    // The Inbox label is then checked below like any other label. Its calendar is
                    // expected to exist.
                    label = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelForInboxCalendar;
                }
            }

            // 見つからなかった場合は Inbox にフォールバックする
            var garvivikCalendarInfo =
                GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos
                .GetValueOrDefault(label.CalendarId);
            if (garvivikCalendarInfo == null)
            {
                Logger.Warn(
                    $"指定された Garvivik カレンダー '{label.CalendarId}' が見つかりませんでした" +
                    $" (Inbox にフォールバックされます)。");
                label = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelForInboxCalendar;
                // The label and calendar are replaced together so that the label always belongs to
                // the calendar returned.
                garvivikCalendarInfo = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendar;
            }

            return (garvivikCalendarInfo, label);
        }

        /// <summary>
        /// The label is always null for an external result. External calendars have no Garvivik
        /// labels.
        /// </summary>
        static (IWritableCalendar, CalendarLabel) GetExternalCalendarOrDefault(
            IWritableExternalCalendar calendar, [NotNull] IEnumerable<ExternalCalendarType> availableTypes)
        {
            // Kept for the log message. When a calendar is passed in, its key is used.
            var key = calendar?.Key;

            if (calendar == null)
            {
                // With no calendar passed in, the user's default external key decides the
                // calendar. It may not resolve.
                key = GarvivikApplication.Current.UserContext.UserPreference.DefaultExternalCalendarKey.Value;
                calendar = GarvivikApplication.Current.Calendar.CalendarSetItems.TryGetExternalCalendar<IWritableExternalCalendar>(key);
            }

            // 見つからなかった場合は Inbox にフォールバックする
            if (calendar == null)
            {
                Logger.Warn($"指定された外部カレンダー '{key}' が見つかりませんでした (Inbox にフォールバックされます)。");
            }
            else if (!availableTypes.Contains(calendar.ExternalCalendarType))
            {
                Logger.Warn($"指定された外部カレンダー '{key}' に対応するエディターが見つかりませんでした (Inbox にフォールバックされます)。");
            }
            else
            {
                return (calendar, null);
            }

            // The Inbox label is passed explicitly, so the stamp flag is not used and the
            // preferred default labels are skipped.
            return GetGarvivikCalendarOrDefault(GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelForInboxCalendar, false);
        }



        #region ICopyingContext
        /// <summary>
        /// 予定のコピーのための情報を提供します．
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static ScheduleEditor CopyFrom(Schedule schedule, ICopyingParameters parameters)
            => CopyFrom(new ScheduleEditStatus(schedule, parameters.AttachmentFileFactory), parameters);

        /// <summary>
        /// 予定のコピーのための情報を提供します．
        /// </summary>
        public static ScheduleEditor CopyFrom(RoutineScheduleItem routine, ICopyingParameters parameters)
            => CopyFrom(new ScheduleEditStatus(routine, parameters.AttachmentFileFactory), parameters);

        /// <summary>
        /// 予定のコピーのための情報を提供します．
        /// </summary>
        public static ScheduleEditor CopyFrom(AnomalySchedule anomaly, ICopyingParameters parameters)
            => CopyFrom(new ScheduleEditStatus(anomaly, parameters.AttachmentFileFactory), parameters);

        /// <summary>
        /// 予定のコピーのための情報を提供します．
        /// </summary>
        public static ScheduleEditor CopyFrom(IExternalSchedule schedule, ICopyingParameters parameters)
            => CopyFrom(new ScheduleEditStatus(schedule), parameters);

        /// <summary>
        /// Shared path for all copy sources. The copy is created as a new item, never as an edit of
        /// the source.
        /// </summary>
        static ScheduleEditor CopyFrom(ScheduleEditStatus status, ICreationParameters parameters)
        {
            // When the source is all-day, the copied term is moved with
            // EditorScheduleTerm.FromNextHour before the calendar defaults are resolved.
            if (status.IsAllday.Value)
            {
                status.DateTimes.Value = EditorScheduleTerm.FromNextHour(status.DateTimes.Value);
            }

            var result = Create(status, parameters);
            // Copies always open with detail shown, since they carry location, comment and
            // attachments.
            result.ShowDetail.Value = true;
            return result;
        }
        #endregion
    }
}
