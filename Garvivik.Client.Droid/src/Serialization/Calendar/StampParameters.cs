/*
 * Serializable reference to a stamp. It stores its StampIdKey and looks the stamp up again through
 * Stamp.GetOrNull.
 */
using System;
using MessagePack;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    [MessagePackObject]
    public class StampParameters : ICalendarItemParameters
    {
        [Key(0)]
        public StampIdKey StampIdKey { get; set; }

        /// <summary>デシリアライズ用コンストラクター。</summary>
        [Obsolete("シリアライザー専用です。", true)]
        [UsedImplicitly]
        public StampParameters()
        {
        }

        public StampParameters(StampIdKey stampIdKey)
        {
            StampIdKey = stampIdKey;
        }

        public Stamp? LoadOrNull()
        {
            return Stamp.GetOrNull(StampIdKey);
        }

        ICalendarItem? ICalendarItemParameters.LoadOrNull() => LoadOrNull();
    }
}
