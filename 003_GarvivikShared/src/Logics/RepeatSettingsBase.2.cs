using System;

namespace Garvivik.Shared.Logics
{
    public abstract class RepeatSettingsBase : IRepeatSettings
    {
        public abstract RepeatType RepeatType { get; }
        public int RepeatInterval { get; }
        public abstract int? RepeatParameter1 { get; }
        public abstract int? RepeatParameter2 { get; }

        protected RepeatSettingsBase(int repeatInterval)
        {
            // Zero is allowed and means no gap, that is, repeat every period.
            if (repeatInterval < 0) throw new ArgumentOutOfRangeException(nameof(repeatInterval));

            RepeatInterval = repeatInterval;
        }

        public abstract IRoutineDateProvider ToDateProvider(UserDate startDate, IRoutineFinishSettings finishSettings);
    }
}
