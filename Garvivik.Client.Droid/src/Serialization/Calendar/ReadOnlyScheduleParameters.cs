/*
 * Serializable reference to a read-only schedule. It stores its id and looks the schedule up again
 * through ReadOnlySchedule.GetOrNull.
 */
using System;
using MessagePack;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    [MessagePackObject]
    public class ReadOnlyScheduleParameters : ICalendarItemParameters
    {
        [Key(0)]
        public ReadOnlyScheduleId Id { get; set; }

        /// <summary>デシリアライズ用コンストラクター。</summary>
        [Obsolete("シリアライザー専用です。", true)]
        [UsedImplicitly]
        public ReadOnlyScheduleParameters()
        {
        }

        public ReadOnlyScheduleParameters(ReadOnlyScheduleId id)
        {
            Id = id;
        }

        public ReadOnlySchedule? LoadOrNull()
        {
            return ReadOnlySchedule.GetOrNull(Id);
        }

        ICalendarItem? ICalendarItemParameters.LoadOrNull() => LoadOrNull();
    }
}
