/*
 * Values are explicit and start at 1, so adding members does not shift existing codes.
 */
namespace Garvivik.Client.Droid.Notifications
{
    /// <summary>
    /// アラームを登録、解除する際の識別子として利用したり、要求コードとして利用することが出来ます。
    /// </summary>
    public enum AlarmType
    {
        ScheduleReminder = 1,

        TaskReminder = 2,

        Daily = 3,
    }
}
