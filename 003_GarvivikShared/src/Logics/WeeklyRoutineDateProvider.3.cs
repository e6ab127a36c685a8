namespace Garvivik.Shared.Logics;

public partial class WeeklyRoutineDateProvider : RoutineDateProviderBase<WeeklyRepeatSettings>
{
}
