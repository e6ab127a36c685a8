/*
 * Loads schedule templates from the repository, orders them on the client and wraps each one in a
 * ScheduleTemplateItem whose position in that order decides whether it is usable under the current
 * plan. Templates without a stored position go after the highest stored position. GetTemplate
 * wraps a single template outside that ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Logics.Procedures.Calendar
{
    public class ScheduleTemplate
    {
        public static readonly string UndefinedName = "設定なし";
        public static readonly Color UndefinedColor = KnownColors.LightBlack;
        
        public IReadOnlyList<ScheduleTemplateItem> GetAvailableTemplates()
        {
            using (IScheduleTemplateRepository repository = DbRepositories.ScheduleTemplate())
            {
                // mysql does not know how to sort null so we transfer all items to client and sort at local
                int lastTemplatePosition = (repository.GetMaxPosition() ?? 0) + 1;
                // For example, with stored positions 1 and 3 and two templates with no position,
                // lastTemplatePosition is 4. The order is then 1, 3, and the two unpositioned
                // templates, which are ordered by update time and then by id.
                return repository.GetTemplates()
                    .OrderBy(x => x.Position?.Position ?? lastTemplatePosition)
                    .ThenBy(x => x.Template.ClientUpdatedAt)
                    .ThenBy(x => x.Template.ScheduleTemplateId)
                    .Select((x, i) => new ScheduleTemplateItem(i, x, lastTemplatePosition))
                    .Where(x => x.IsAvailable())
                    .ToArray();
            }
        }

        public ScheduleTemplateItem GetTemplate(ClientScheduleTemplateId templateId)
        {
            using (IScheduleTemplateRepository repository = DbRepositories.ScheduleTemplate())
            {
                int lastTemplatePosition = (repository.GetMaxPosition() ?? 0) + 1;
                ScheduleTemplateDataBundle x = repository.GetTemplate(templateId);
                // Index -1 is below 2, so IsAvailable is always true for a template fetched this
                // way, whatever the plan.
                return new ScheduleTemplateItem(-1, x, lastTemplatePosition);
            }
        }
    }

    public class ScheduleTemplateItem
    {
        public int Index { get; private set; }
        public ClientScheduleTemplateId Id { get; }
        private ClientCalendarId CalendarId { get; }
        public string ScheduleTitle { get; }
        public UserTime? StartTime { get; }
        public UserTime? EndTime { get; }
        public bool? IsAllday { get; }
        public string Comment { get; }
        public string Location { get; }
        public IReadOnlyList<MarginMinutes> Reminders { get; }
        private readonly int _position;
        private readonly ClientCalendarLabelDefinitionId? _labelDefinitionId;

        public ScheduleTemplateItem(int index, ScheduleTemplateDataBundle bundle, int lastPosition)
        {
            Index = index;
            Id = bundle.Template.ScheduleTemplateId;
            CalendarId = bundle.Template.CalendarId;
            ScheduleTitle = bundle.Template.ScheduleTitle;
            StartTime = bundle.Template.StartTime;
            EndTime = bundle.Template.EndTime;
            IsAllday = bundle.Template.IsAllDay;
            Comment = bundle.Template.Comment;
            Location = bundle.Template.Location;
            // Uses the same fallback as the sort key in GetAvailableTemplates.
            _position = bundle.Position?.Position ?? lastPosition;
            Reminders = bundle.Reminders.Select(x => x.MarginMinutes).ToArray();
            // Takes the first active label, and stays null when no label is active.
            _labelDefinitionId = bundle.Labels.FirstOrDefault(x => x.IsActive)?.CalendarLabelDefinitionId;
        }

        /// <summary>
        /// Changing the index also changes the result of IsAvailable.
        /// </summary>
        public void UpdateIndex(int index)
        {
            Index = index;
        }

        public (ClientCalendarLabelDefinitionId id, string name, Color color, ClientCalendarId calendarId)?
            GetLabelInfo()
        {
            // Returns the label only if it still exists in the current settings and belongs to the
            // template's own calendar; otherwise it returns null.
            if (_labelDefinitionId != null)
            {
                if (GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarLabels.TryGetValue(
                    _labelDefinitionId.Value, out var label) && label.CalendarId == CalendarId)
                {
                    return (label.Id, label.Name, label.Color, label.CalendarId);
                }
            }

            return null;
        }

        /// <summary>
        /// A template is usable if the current plan enables the template-count feature, or if it is
        /// one of the first two, at index 0 or 1.
        /// </summary>
        public bool IsAvailable()
        {
            return GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan
                       .Value.IsEnabled(PlanFeature
                       .NumberOfScheduleTemplates) || Index < 2;
        }
    }
}
