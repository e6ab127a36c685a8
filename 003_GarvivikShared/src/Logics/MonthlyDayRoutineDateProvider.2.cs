namespace Garvivik.Shared.Logics
{
    /// <summary>
    /// Produces dates for MonthlyDayRepeatSettings repeats.
    /// </summary>
    public class MonthlyDayRoutineDateProvider : RoutineDateProviderBase<MonthlyDayRepeatSettings>
	{
	}
}
