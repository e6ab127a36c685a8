/*
 * Serializable reference to a task. It stores its id and looks the task up again through
 * TaskBase.GetOrNull.
 */
using System;
using MessagePack;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    [MessagePackObject]
    public class TaskParameters : ICalendarItemParameters
    {
        [Key(0)]
        public ClientTaskId Id { get; set; }

        /// <summary>デシリアライズ用コンストラクター。</summary>
        [Obsolete("シリアライザー専用です。", true)]
        [UsedImplicitly]
        public TaskParameters()
        {
        }

        public TaskParameters(ClientTaskId id)
        {
            Id = id;
        }

        public TermedTask? LoadOrNull()
        {
            // The as cast yields null when the id resolves to a task that is not a TermedTask, the
            // same as when no task is found.
            return TaskBase.GetOrNull(Id) as TermedTask;
        }

        ICalendarItem? ICalendarItemParameters.LoadOrNull() => LoadOrNull();
    }
}
