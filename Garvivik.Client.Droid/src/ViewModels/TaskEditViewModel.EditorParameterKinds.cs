namespace Garvivik.Client.Droid.ViewModels
{
    public partial class TaskEditViewModel
    {
        /// <summary>
        /// Parameters for the task edit screen (new task, edit, copy or intent).
        /// </summary>
        public interface ITaskEditEditorParameters : IEditorParameters
        {
        }

        /// <summary>
        /// Parameters for the task tab of the calendar item creation screen.
        /// </summary>
        public interface ICalendarItemCreationEditorParameters : IEditorParameters
        {
        }
    }
}
