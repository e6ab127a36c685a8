/*
 * State sent to the iOS today widget: update and API-enabled flags, a fetch interval, and a
 * StateInfo listing days with their events and the EventKit calendar visibilities. Each DayItem
 * carries a date, weekday color, optional rokuyo, standalone stamp ids, events and a total event
 * count. Include makes Json.NET write each marked bool or int even when false or 0.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.iOSWidget
{
    public class GetTodayStateResponse
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsUpdated { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int FetchIntervalSeconds { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsGetTodayStateApiEnabled { get; set; }

        /// <summary>
        /// Reference type, so it can be null when no state is sent.
        /// </summary>
        public StateInfo State { get; set; }

        public class StateInfo
        {
            public IReadOnlyList<DayItem> Days { get; set; }
            public IReadOnlyList<EKCalendarVisibility> EkCalendarVisibilities { get; set; }

        }

        public class DayItem
        {
            public UserDate Date { get; set; }
            public string DayOfWeekColor { get; set; }
            /// <summary>
            /// Nullable, so a day can carry no rokuyo value.
            /// </summary>
            public Rokuyo? Rokuyo { get; set; }
            public IReadOnlyList<StampId> StandaloneStampIds { get; set; }
            public IReadOnlyList<EventItem> Events { get; set; }
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public int TotalEventCount { get; set; }
        }

        public class EventItem
        {
            public EventItemType Type { get; set; }
            public Shared.Media.Color Color { get; set; }
            /// <summary>
            /// Nullable, so only events that carry a task finished state set it.
            /// </summary>
            public bool? HasTaskFinished { get; set; }
            public StampId? StampId { get; set; }
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public bool IsAllday { get; set; }
            public UserDate StartDate { get; set; }
            /// <summary>
            /// Start and end times are nullable while dates are not.
            /// </summary>
            public UserTime? StartTime { get; set; }
            public UserDate EndDate { get; set; }
            public UserTime? EndTime { get; set; }
            public string Title { get; set; }
        }

        /// <summary>
        /// Values are numbered explicitly from 1, so an unset EventItemType (0) matches no member.
        /// </summary>
        public enum EventItemType
        {
            ReadOnlySchedule = 1,
            Task = 2,
            Schedule = 3,
            ExternalSchedule = 4,
        }

        public class EKCalendarVisibility
        {
            public string Identifier { get; set; }
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public bool IsVisible { get; set; }
            /// <summary>
            /// Nullable, so a visibility entry can carry no color.
            /// </summary>
            public Shared.Media.Color? Color { get; set; }
        }
    }
}
