/*
 * Serializable reference to one item of a routine. It stores the routine id and the repeat order,
 * and passes both to Routine.GetItemOrNull.
 */
using System;
using MessagePack;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    [MessagePackObject]
    public class RoutineItemParameters : ICalendarItemParameters
    {
        [Key(0)]
        public ClientRoutineId Id { get; set; }

        [Key(1)]
        public RepeatOrder RepeatOrder { get; set; }

        /// <summary>デシリアライズ用コンストラクター。</summary>
        [Obsolete("シリアライザー専用です。", true)]
        [UsedImplicitly]
        public RoutineItemParameters()
        {
        }

        public RoutineItemParameters(ClientRoutineId id, RepeatOrder repeatOrder)
        {
            Id = id;
            RepeatOrder = repeatOrder;
        }

        public RoutineItemBase? LoadOrNull()
        {
            return Routine.GetItemOrNull(Id, RepeatOrder);
        }

        ICalendarItem? ICalendarItemParameters.LoadOrNull() => LoadOrNull();
    }
}
