namespace Garvivik.Shared.Logics;

public partial class MonthlyReverseDayOfWeekRoutineDateProvider : RoutineDateProviderBase<MonthlyReverseDayOfWeekRepeatSettings>
{
}
