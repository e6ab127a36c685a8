using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class TaskListViewModel
    {
        /// <summary>
        /// Which task list the screen shows: one of the ViewSourceParameters kinds. The union keys
        /// are written into saved state; changing or reusing them breaks restoring data saved earlier.
        /// </summary>
        [Union(0, typeof(ViewSourceParameters.ProjectSelected))]
        [Union(1, typeof(ViewSourceParameters.Starred))]
        [Union(2, typeof(ViewSourceParameters.Week))]
        [Union(3, typeof(ViewSourceParameters.LabelSelected))]
        [Union(4, typeof(ViewSourceParameters.Subtask))]
        public interface IViewSourceParameters
        {
        }
    }
}
