/*
 * Daily repetition settings that carry only the interval held by the base class, leave both repeat
 * parameters empty, and hand date generation to a DailyRoutineDateProvider.
 */
namespace Garvivik.Shared.Logics
{
    public class DailyRepeatSettings : RepeatSettingsBase
    {
        public override RepeatType RepeatType => RepeatType.Daily;
        public override int? RepeatParameter1 => null;
        public override int? RepeatParameter2 => null;

        public DailyRepeatSettings(
            int repeatInterval)
            : base(repeatInterval)
        {
        }

        public override IRoutineDateProvider ToDateProvider(UserDate startDate, IRoutineFinishSettings finishSettings)
            => new DailyRoutineDateProvider(this, startDate, finishSettings);
    }
}
