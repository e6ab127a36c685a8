namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// Cuts the period of a schedule focus drawer cache into container terms (weekly for the
    /// vertical calendar, monthly for the horizontal one).
    /// </summary>
    public interface IScheduleFocusDrawerContainerTermProvider
    {
    }
}
