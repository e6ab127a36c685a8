namespace Garvivik.Shared.Logics;

public partial class MonthlyDayOfWeekRoutineDateProvider : RoutineDateProviderBase<MonthlyDayOfWeekRepeatSettings>
{
}
