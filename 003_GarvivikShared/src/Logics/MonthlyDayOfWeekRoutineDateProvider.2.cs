namespace Garvivik.Shared.Logics
{
    /// <summary>
    /// Produces dates for MonthlyDayOfWeekRepeatSettings repeats.
    /// </summary>
    public class MonthlyDayOfWeekRoutineDateProvider : RoutineDateProviderBase<MonthlyDayOfWeekRepeatSettings>
	{
	}
}
