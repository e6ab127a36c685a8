namespace Garvivik.Client.Droid.ViewModels
{
    public partial class CalendarSearchViewModel
    {
        /// <summary>
        /// One change of the search result list (inserted, removed or reset range); the screen
        /// applies a batch of them to its adapter by their concrete types.
        /// </summary>
        public interface IItemsChangedArgs
        {
        }
    }
}
