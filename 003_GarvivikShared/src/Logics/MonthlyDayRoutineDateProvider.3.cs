namespace Garvivik.Shared.Logics;

public partial class MonthlyDayRoutineDateProvider : RoutineDateProviderBase<MonthlyDayRepeatSettings>
{
}
