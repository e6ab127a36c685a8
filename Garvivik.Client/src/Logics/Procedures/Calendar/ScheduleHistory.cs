/*
 * Builds the history of recently edited schedules by merging entries stored for the app's own
 * calendars with entries that point at schedules in external calendars, and lets a caller fetch or
 * delete a single entry. Own entries are copied straight from repository bundles into
 * GarvivikScheduleHistoryItem. External entries are first resolved through the external calendar
 * service, and they are dropped when the schedule or its calendar cannot be found or the calendar
 * is not writable. Both kinds derive from ScheduleHistoryItemBase, so they can be sorted together
 * by UpdatedAt. Each operation opens its own repository in a using block, and the deletes use the
 * transactional repository and call CompleteTransaction before it is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Procedures.Calendar
{
    public class ScheduleHistory : ProcedureBase
    {
        //履歴一覧を新しい順で20件取得
        public IReadOnlyList<ScheduleHistoryItemBase> GetHistories()
        {
            // Both lists are read inside one repository scope, but the projection below runs after
            // that scope ends, so the external service lookups happen once the repository is
            // already disposed.
            IReadOnlyList<CalendarScheduleHistoryDataBundle> garvivikHistories;
            IReadOnlyList<UserExternalScheduleHistoryData> extHistories;
            using (IScheduleHistoryRepository repository = DbRepositories.ScheduleHistory())
            {
                garvivikHistories = repository.GetHistories();
                extHistories = repository.GetExternalHistories();
            }

            // The cast to the base type lets Concat join own items with external items. For
            // example, 15 own entries and 12 external entries, 2 of which cannot be resolved, give
            // 25 candidates, and the newest 20 are kept.
            var results = garvivikHistories.Select(x =>
                    new GarvivikScheduleHistoryItem(x.ScheduleData, x.ScheduleLabelData,
                        x.RemindersData, x.HistoryId,
                        x.HistoryUpdatedAt) as ScheduleHistoryItemBase)
                .Concat(extHistories.Select(hist =>
                {
                    // The lookup uses the calendar type together with the stored schedule
                    // identifier. If nothing matches, null is returned for this entry and handed
                    // to WhereNotNull along with the other results.
                    IExternalSchedule externalSchedule =
                        GarvivikApplication.Current.ExternalCalendarService.GetScheduleByHistoryIdentifier(
                            hist.CalendarType, hist.ScheduleIdentifier);

                    if (externalSchedule == null)
                    {
                        Logger.Info($"{hist.UserExternalScheduleHistoryId}: schedule (see: {hist.ScheduleIdentifier}) not found; history entry is temporally disabled.");
                        return null;
                    }

                    var extCalendar = externalSchedule.GetCalendar();

                    if (extCalendar == null)
                    {
                        Logger.Info($"{hist.UserExternalScheduleHistoryId}: ext-calendar (see: {hist.ExternalCalendarId}) not found; history entry is temporally disabled.");
                        return null;
                    }

                    // A calendar that exists but is not writable is also skipped. It is logged as
                    // ignored rather than as missing.
                    if (!(extCalendar is IWritableExternalCalendar))
                    {
                        Logger.Info($"{hist.UserExternalScheduleHistoryId}: ext-calendar (see: {hist.ExternalCalendarId}) can't modify content; history entry is ignored.");
                        return null;
                    }
                    
                    return new ExternalScheduleHistoryItem(extCalendar.Id, externalSchedule, 
                            hist.UserExternalScheduleHistoryId,
                            hist.ClientUpdatedAt);
                    
                }).WhereNotNull())
                .OrderByDescending(x => x.UpdatedAt).Take(20);

            // ToArray runs the whole lazy chain here exactly once, including every service lookup
            // and log call. Returning the query itself would repeat that work each time it is
            // enumerated.
            return results.ToArray();
        }

        /// <summary>
        /// The result is built from the single stored bundle, and no external resolution is
        /// involved.
        /// </summary>
        public ScheduleHistoryItemBase GetHistory(ClientUserScheduleHistoryId id)
        {
            using (IScheduleHistoryRepository repository = DbRepositories.ScheduleHistory())
            {
                CalendarScheduleHistoryDataBundle historyData = repository.GetHistory(id);
                return new GarvivikScheduleHistoryItem(historyData.ScheduleData, historyData.ScheduleLabelData,
                    historyData.RemindersData, historyData.HistoryId, historyData.HistoryUpdatedAt
                );
            }
        }

        /// <summary>
        /// Applies the same three checks as the list lambda in GetHistories, but here the lookups
        /// run while the repository is still open. A null result means the entry could not be
        /// shown, so callers must handle it.
        /// </summary>
        public ScheduleHistoryItemBase GetHistory(ClientUserExternalScheduleHistoryId id)
        {
            using (IScheduleHistoryRepository repository = DbRepositories.ScheduleHistory())
            {
                UserExternalScheduleHistoryData hist = repository.GetExternalHistory(id);

                IExternalSchedule externalSchedule =
                    GarvivikApplication.Current.ExternalCalendarService.GetScheduleByHistoryIdentifier(
                        hist.CalendarType, hist.ScheduleIdentifier);

                if (externalSchedule == null)
                {
                    Logger.Info($"{hist.UserExternalScheduleHistoryId}: schedule (see: {hist.ScheduleIdentifier}) not found; history entry is temporally disabled.");
                    return null;
                }
                
                var extCalendar = externalSchedule.GetCalendar();

                if (extCalendar == null)
                {
                    Logger.Info($"{hist.UserExternalScheduleHistoryId}: ext-calendar (see: {hist.ExternalCalendarId}) not found; history entry is temporally disabled.");
                    return null;
                }

                if (!(extCalendar is IWritableExternalCalendar))
                {
                    Logger.Info($"{hist.UserExternalScheduleHistoryId}: ext-calendar (see: {hist.ExternalCalendarId}) can't modify content; history entry is ignored.");
                    return null;
                }

                return new ExternalScheduleHistoryItem(extCalendar.Id, externalSchedule, 
                    hist.UserExternalScheduleHistoryId,
                    hist.ClientUpdatedAt);
            }
        }

        /// <summary>
        /// The deletion time comes from the application clock and is read before the transaction
        /// opens. CompleteTransaction is called before the using block disposes the repository.
        /// </summary>
        public void DeleteHistory(ClientUserScheduleHistoryId id)
        {
            JstClientDateTime now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (IScheduleHistoryRepository repository = DbRepositories.ScheduleHistoryWithTransaction())
            {
                repository.Delete(id, now);
                repository.CompleteTransaction();
            }
        }

        /// <summary>
        /// This overload is picked by the external history id type and deletes through the same
        /// transactional steps as the overload above.
        /// </summary>
        public void DeleteHistory(ClientUserExternalScheduleHistoryId id)
        {
            JstClientDateTime now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (IScheduleHistoryRepository repository = DbRepositories.ScheduleHistoryWithTransaction())
            {
                repository.Delete(id, now);
                repository.CompleteTransaction();
            }
        }
    }

    /// <summary>
    /// Gives both history kinds a common shape. Only UpdatedAt is concrete: it is set once by the
    /// constructor and serves as the sort key in GetHistories.
    /// </summary>
    public abstract class ScheduleHistoryItemBase
    {
        public abstract string Title { get; }
        public abstract bool IsAllday { get; }
        public abstract UserDateTime StartsAt { get; }
        public abstract UserDateTime EndsAt { get; }
        public abstract string Location { get; }
        public abstract string Comment { get; }
        public abstract IReadOnlyList<MarginMinutes> Reminders { get; }

        public JstClientDateTime UpdatedAt { get; }
        protected ScheduleHistoryItemBase(JstClientDateTime updatedAt)
        {
            UpdatedAt = updatedAt;
        }
    }
    
    public class GarvivikScheduleHistoryItem : ScheduleHistoryItemBase
    {
        public ClientCalendarId CalendarId { get; }
        public ClientUserScheduleHistoryId HistoryId { get; }
        public ClientCalendarLabelDefinitionId LabelDefinitionId { get; }
        public override string Title { get; }
        public override bool IsAllday { get; }
        public override UserDateTime StartsAt { get; }
        public override UserDateTime EndsAt { get; }
        public override string Location { get; }
        public override string Comment { get; }
        public override IReadOnlyList<MarginMinutes> Reminders { get; }
        
        public GarvivikScheduleHistoryItem(ScheduleData scheduleData,
            ScheduleFamilyLabelData scheduleLabelData,
            IReadOnlyList<ScheduleReminderData> remindersData, ClientUserScheduleHistoryId historyId,
            JstClientDateTime updatedAt) : base(updatedAt)
        {
            CalendarId = scheduleData.CalendarId;
            HistoryId = historyId;
            HistoryId = historyId;
            Title = scheduleData.Title;
            IsAllday = scheduleData.IsAllDay;
            StartsAt = scheduleData.StartsAt;
            EndsAt = scheduleData.EndsAt;
            Location = scheduleData.Location;
            Comment = scheduleData.Comment;
            // A schedule with no label data falls back to the label of the inbox calendar.
            LabelDefinitionId = scheduleLabelData?.CalendarLabelDefinitionId ??
                                GarvivikApplication.Current.Calendar.CalendarSetItems
                                    .InboxCalendarLabelForInboxCalendar.Id;
            // Only the margin minutes of each reminder are kept.
            Reminders = remindersData.ConvertAll(x => x.MarginMinutes);
        }

        /// <summary>
        /// Resolves the colour against the current calendar settings each time it is called, in
        /// three steps: first the label definition, then the inbox label of this schedule's
        /// calendar, then the inbox calendar's label. For example, if the label definition is no
        /// longer in CalendarLabels, the colour of the calendar's inbox label is used.
        /// </summary>
        public Color GetLabelColor()
        {
            return (GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarLabels.GetValueOrDefault(LabelDefinitionId)
                   ?? GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelByCalendarId.GetValueOrDefault(
                       CalendarId)
                   ?? GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelForInboxCalendar).Color;
        }
    }

    /// <summary>
    /// Every value is copied from the external schedule at construction. The colour comes from the
    /// schedule itself rather than from a label lookup.
    /// </summary>
    public class ExternalScheduleHistoryItem : ScheduleHistoryItemBase
    {
        public ClientExternalCalendarId ExternalCalendarId { get; }
        public ClientUserExternalScheduleHistoryId ExternalHistoryId { get; }
        public Color Color { get; }
        public override string Title { get; }
        public override bool IsAllday { get; }
        public override UserDateTime StartsAt { get; }
        public override UserDateTime EndsAt { get; }
        public override string Location { get; }
        public override string Comment { get; }
        public override IReadOnlyList<MarginMinutes> Reminders { get; }
        
        public ExternalScheduleHistoryItem(ClientExternalCalendarId externalCalendarId,
            IExternalSchedule extSchedule, ClientUserExternalScheduleHistoryId externalHistoryId,
            JstClientDateTime updatedAt) : base(updatedAt)
        {
            ExternalCalendarId = externalCalendarId;
            ExternalHistoryId = externalHistoryId;
            Title = extSchedule.Title;
            IsAllday = extSchedule.IsAllday;
            // Start and end both come from the schedule's Term.
            StartsAt = extSchedule.Term.StartsAt;
            EndsAt = extSchedule.Term.EndsAt;
            Location = extSchedule.Location;
            Comment = extSchedule.Comment;
            Reminders = extSchedule.Reminders;
            Color = extSchedule.GetColor();
        }
    }
}
