namespace Garvivik.Shared.Logics;

public partial class DailyRoutineDateProvider : RoutineDateProviderBase<DailyRepeatSettings>
{
}
