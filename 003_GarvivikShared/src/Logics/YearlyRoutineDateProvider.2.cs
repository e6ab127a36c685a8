namespace Garvivik.Shared.Logics
{
    /// <summary>
    /// Produces the dates of a repeat set up by YearlyRepeatSettings.
    /// </summary>
    public class YearlyRoutineDateProvider : RoutineDateProviderBase<YearlyRepeatSettings>
	{
	}
}
