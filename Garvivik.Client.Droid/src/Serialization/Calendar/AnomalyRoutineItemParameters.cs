/*
 * MessagePack-serializable reference to an anomaly routine item. It stores only the item's id and
 * looks the live item up again through Routine.GetItemOrNull.
 */
using System;
using MessagePack;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    [MessagePackObject]
    public class AnomalyRoutineItemParameters : ICalendarItemParameters
    {
        /// <summary>
        /// Key 0 fixes the field's position in the serialized data, so changing it breaks reading
        /// data already written.
        /// </summary>
        [Key(0)]
        public ClientAnomalyRoutineId Id { get; set; }

        /// <summary>デシリアライズ用コンストラクター。</summary>
        [Obsolete("シリアライザー専用です。", true)]
        [UsedImplicitly]
        public AnomalyRoutineItemParameters()
        {
        }

        public AnomalyRoutineItemParameters(ClientAnomalyRoutineId id)
        {
            Id = id;
        }

        public AnomalyRoutineItemBase? LoadOrNull()
        {
            return Routine.GetItemOrNull(Id);
        }

        /// <summary>
        /// The explicit interface member returns the same lookup, widened to ICalendarItem, for
        /// callers that hold only ICalendarItemParameters.
        /// </summary>
        ICalendarItem? ICalendarItemParameters.LoadOrNull() => LoadOrNull();
    }
}
