namespace Garvivik.Shared.Logics
{
    /// <summary>
    /// Produces dates for MonthlyReverseDayOfWeekRepeatSettings repeats.
    /// </summary>
    public class MonthlyReverseDayOfWeekRoutineDateProvider : RoutineDateProviderBase<MonthlyReverseDayOfWeekRepeatSettings>
	{
	}
}
