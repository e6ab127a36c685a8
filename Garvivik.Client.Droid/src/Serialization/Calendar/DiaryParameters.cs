/*
 * Serializable reference to a diary entry. It stores its id and looks the entry up again through
 * Diary.GetOrNull.
 */
using System;
using MessagePack;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    [MessagePackObject]
    public class DiaryParameters : ICalendarItemParameters
    {
        [Key(0)]
        public ClientDiaryId Id { get; set; }

        /// <summary>デシリアライズ用コンストラクター。</summary>
        [Obsolete("シリアライザー専用です。", true)]
        [UsedImplicitly]
        public DiaryParameters()
        {
        }

        public DiaryParameters(ClientDiaryId id)
        {
            Id = id;
        }

        public Diary? LoadOrNull()
        {
            return Diary.GetOrNull(Id);
        }

        ICalendarItem? ICalendarItemParameters.LoadOrNull() => LoadOrNull();
    }
}
