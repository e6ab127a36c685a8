using Garvivik.Shared.Collections.Generic;

namespace Garvivik.Shared.Logics
{
    /// <summary>
    /// Produces the dates of a repeat set up by WeeklyRepeatSettings.
    /// </summary>
    public class WeeklyRoutineDateProvider : RoutineDateProviderBase<WeeklyRepeatSettings>
	{
	}
}
