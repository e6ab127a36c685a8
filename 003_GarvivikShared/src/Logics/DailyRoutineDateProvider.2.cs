namespace Garvivik.Shared.Logics
{
    /// <summary>
    /// Produces the dates of a repeat set up by DailyRepeatSettings.
    /// </summary>
    public class DailyRoutineDateProvider : RoutineDateProviderBase<DailyRepeatSettings>
	{
	}
}
