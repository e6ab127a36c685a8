/*
 * Serializable reference to a schedule. It stores its id and looks the schedule up again through
 * Schedule.GetOrNull.
 */
using System;
using MessagePack;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    [MessagePackObject]
    public class ScheduleParameters : ICalendarItemParameters
    {
        [Key(0)]
        public ClientScheduleId Id { get; set; }

        /// <summary>デシリアライズ用コンストラクター。</summary>
        [Obsolete("シリアライザー専用です。", true)]
        [UsedImplicitly]
        public ScheduleParameters()
        {
        }

        public ScheduleParameters(ClientScheduleId id)
        {
            Id = id;
        }

        public Schedule? LoadOrNull()
        {
            return Schedule.GetOrNull(Id);
        }

        ICalendarItem? ICalendarItemParameters.LoadOrNull() => LoadOrNull();
    }
}
