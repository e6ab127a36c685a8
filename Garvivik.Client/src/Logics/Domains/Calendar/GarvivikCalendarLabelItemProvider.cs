/*
 * Loads the calendar labels of a calendar set from the local calendar repository and keeps three
 * lookups built from them: every calendar by id, the labels of each calendar, and the inbox label
 * of each calendar. ReloadCore rebuilds all three maps and the returned label list together, so
 * they describe the same calendar set until the next reload. GetCalendarItems gathers schedules,
 * their attached stamps and routine results for the targeted labels in a date range. SaveSettings
 * writes a label's visibility, color and optional position into the calendar set in one
 * transaction, then returns a new label that carries the new settings.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// Garvivik が保有するカレンダーのラベル情報の一覧を提供する。
    /// </summary>
    internal class GarvivikCalendarLabelItemProvider : InternalComplexCalendarItemProviderBase<ClientCalendarLabelDefinitionId, CalendarLabel>
    {
        /// <summary>
        /// Filled from every calendar the repository returns, so a calendar with no label in this
        /// set is still listed.
        /// </summary>
        private readonly Dictionary<ClientCalendarId, GarvivikCalendarInfo> _calendars;
        /// <summary>
        /// A calendar can own many labels, so labels are grouped under their calendar id rather
        /// than stored one per key.
        /// </summary>
        private readonly MutableLookup<ClientCalendarId, CalendarLabel> _calendarLabelsByCalendarId;
        /// <summary>
        /// Holds at most one inbox label per calendar. Dictionary.Add throws if two labels of the
        /// same calendar both carry the Inbox flag.
        /// </summary>
        private readonly Dictionary<ClientCalendarId, CalendarLabel> _inboxCalendarLabelByCalendarId;

        public IReadOnlyDictionary<ClientCalendarId, GarvivikCalendarInfo> Calendars => _calendars;

        public IReadOnlyDictionary<ClientCalendarId, CalendarLabel> InboxCalendarLabelByCalendarId => _inboxCalendarLabelByCalendarId;

        public GarvivikCalendarLabelItemProvider(CalendarObjectPool pool)
            : base(pool)
        {
            _calendars = new Dictionary<ClientCalendarId, GarvivikCalendarInfo>();
            _calendarLabelsByCalendarId = new MutableLookup<ClientCalendarId, CalendarLabel>();
            _inboxCalendarLabelByCalendarId = new Dictionary<ClientCalendarId, CalendarLabel>();
        }

        protected override IReadOnlyCollection<CalendarLabel> ReloadCore(ClientCalendarSetId calendarSetId)
        {
            // The maps are cleared before loading so that entries from a previously loaded
            // calendar set do not survive into this one.
            _calendars.Clear();
            _calendarLabelsByCalendarId.Clear();
            _inboxCalendarLabelByCalendarId.Clear();
            var result = new List<CalendarLabel>();

            using (var repo = DbRepositories.Calendar())
            {
                IReadOnlyList<CalendarData> calendars = repo.GetCalendars();
                // Each bundle pairs a label definition with its calendar set item and that item's
                // position, and together they form the label's settings.
                foreach (CalendarLabelDataBundle bundle in repo.GetCalendarLabelDefinitions(calendars, calendarSetId))
                {
                    var settings = new CalendarItemSourceSettings(bundle.CalendarSetItem, bundle.CalendarSetItemPosition);
                    var label = new CalendarLabel(
                        bundle.LabelDefinition,
                        settings);
                    result.Add(label);
                    _calendarLabelsByCalendarId.Add(label.CalendarId, label);
                    // HasFlag tests only the Inbox bit, so a label with other attributes set as
                    // well still counts as an inbox.
                    if (label.Attributes.HasFlag(CalendarLabelDefinitionAttributes.Inbox))
                    {
                        _inboxCalendarLabelByCalendarId.Add(label.CalendarId, label);
                    }
                }

                // A calendar id that appears twice would make Dictionary.Add throw and end the
                // reload partway through.
                foreach (var calendar in calendars)
                {
                    _calendars.Add(calendar.CalendarId, new GarvivikCalendarInfo(calendar));
                }
            }

            return result;
        }

        public override IReadOnlyList<ICalendarItem> GetCalendarItems(UserDate fromDate, UserDate toDate, IProfilerSession profilerSession)
        {
            using (profilerSession?.Profile("Schedule.GetCalendarItems", ProfilerCategory.Logics))
            {
                var localCalendarLabelIds = GetTargetedSources().Select(x => x.Id).ToArray();

                var schedules = Schedule.GetMany(fromDate, toDate, localCalendarLabelIds, Pool, true, profilerSession);
                var routineResult = Routine.GetItems(fromDate, toDate, localCalendarLabelIds, Pool, profilerSession);

                // Stamps attached to stamp schedules are returned as items of their own, next to
                // the schedule that holds them.
                var scheduleAttachedStamps = schedules.OfType<StampSchedule>().Select(x => x.Stamp);

                // The result lists schedules first, then the stamps taken from them, then routine
                // items, then routine stamps.
                return EnumerableEx.Concat(new IEnumerable<ICalendarItem>[] {schedules, scheduleAttachedStamps, routineResult.RoutineItems, routineResult.Stamps}).ToArray();
            }
        }

        protected override CalendarLabel SaveSettings(ClientCalendarSetId calendarSetId, CalendarLabel source, CalendarItemSourceSettings settings)
        {
            // One timestamp is read once and used for both the created and updated times, so a new
            // row has equal values in both.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.CalendarWithTransaction())
            {
                // The label id is wrapped in the four-way id type that calendar set items use as
                // their ItemId.
                var sourceId = new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(source.Id);
                CalendarSetItemData item = repo.GetCalendarSetItem(calendarSetId, CalendarSetItemType.CalendarLabel, sourceId);
                if (item == null)
                {
                    repo.Insert(new CalendarSetItemData
                    {
                        CalendarSetId = calendarSetId,
                        ItemType = CalendarSetItemType.CalendarLabel,
                        ItemId = sourceId,
                        IsVisible = settings.IsVisible,
                        Color = settings.Color,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = null,
                    });
                }
                else if (item.IsVisible != settings.IsVisible || item.Color != settings.Color)
                {
                    // The row is rewritten only when visibility or color actually differs, so
                    // saving unchanged settings leaves ClientUpdatedAt as it was.
                    item.IsVisible = settings.IsVisible;
                    item.Color = settings.Color;
                    item.ClientUpdatedAt = now;
                    repo.Update(item);
                }

                // Position is handled only when the settings carry one. The position row is read
                // without a null check, so it must already exist for this label.
                if (settings.Position.HasValue)
                {
                    CalendarSetItemPositionData itemPos = repo.GetCalendarSetItemPosition(calendarSetId, CalendarSetItemType.CalendarLabel, sourceId);
                    if (itemPos.Position != settings.Position.Value)
                    {
                        itemPos.Position = settings.Position.Value;
                        repo.Update(itemPos);
                    }
                }

                // The item write and the position write are committed together here.
                repo.CompleteTransaction();
            }

            // The label passed in is left unchanged. The caller receives a new label built from it
            // with the new settings.
            return new CalendarLabel(source, settings);
        }
    }
}
