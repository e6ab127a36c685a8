namespace Garvivik.Client.Droid.ViewModels
{
    public partial class StickyNotificationBarViewModel
    {
        /// <summary>
        /// The event shown in the sticky notification bar (none, a schedule or a task); the bar picks
        /// its layout by the concrete type.
        /// </summary>
        public interface IEventEntry
        {
        }
    }
}
