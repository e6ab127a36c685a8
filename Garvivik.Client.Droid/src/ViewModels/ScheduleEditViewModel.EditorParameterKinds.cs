namespace Garvivik.Client.Droid.ViewModels
{
	public partial class ScheduleEditViewModel
	{
		/// <summary>
		/// Parameters that open the editor for a new schedule (plain creation, from a stamp, a copy
		/// or an intent).
		/// </summary>
		public interface ICreateEditorParameters : IEditorParameters
		{
		}

		/// <summary>
		/// Parameters that open the editor on an existing schedule.
		/// </summary>
		public interface IEditEditorParameters : IEditorParameters
		{
		}
	}
}
