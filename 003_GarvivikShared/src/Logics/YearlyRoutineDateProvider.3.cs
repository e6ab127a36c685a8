namespace Garvivik.Shared.Logics;

public partial class YearlyRoutineDateProvider : RoutineDateProviderBase<YearlyRepeatSettings>
{
}
