namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// One row of the schedule list widget (a day header or a schedule); the widget service picks
    /// the row layout by the concrete type.
    /// </summary>
    public interface IWidgetScheduleItem
    {
    }
}
