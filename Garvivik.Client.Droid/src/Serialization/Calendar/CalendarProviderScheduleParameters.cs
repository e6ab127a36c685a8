/*
 * Serializable reference to a schedule from the platform calendar provider. It stores the instance
 * identifier and looks the schedule up again through the application's
 * CalendarProviderCalendarService.
 */
using System;
using MessagePack;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    [MessagePackObject]
    public class CalendarProviderScheduleParameters : ICalendarItemParameters
    {
        /// <summary>
        /// Key 0 is the position in the serialized data. It must stay stable for stored parameters
        /// to deserialize.
        /// </summary>
        [Key(0)]
        public CalendarProviderInstanceIdentifier Id { get; set; }

        /// <summary>デシリアライズ用コンストラクター。</summary>
        [Obsolete("シリアライザー専用です。", true)]
        [UsedImplicitly]
        public CalendarProviderScheduleParameters()
        {
        }

        public CalendarProviderScheduleParameters(CalendarProviderInstanceIdentifier id)
        {
            Id = id;
        }

        public ReadableCalendarProviderSchedule? LoadOrNull()
        {
            // The lookup goes through PlatformGarvivikApplication.Current, so the application
            // object must exist when this is called.
            return PlatformGarvivikApplication.Current.CalendarProviderCalendarService.GetSchedule(Id);
        }

        ICalendarItem? ICalendarItemParameters.LoadOrNull() => LoadOrNull();
    }
}
