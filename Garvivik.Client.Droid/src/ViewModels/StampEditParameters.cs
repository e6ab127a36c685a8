/*
 * Pairs creation arguments with schedule edit parameters for stamp editing, and either may be
 * null.
 */
namespace Garvivik.Client.Droid.ViewModels {
  public class StampEditParameters {
    public CalendarItemCreationViewModel.ICreationArgs CreateParameters {get;}
    public ScheduleEditViewModel.IEditEditorParameters EditParameters {get;}

    public StampEditParameters(CalendarItemCreationViewModel.ICreationArgs createParameters, ScheduleEditViewModel.IEditEditorParameters editParameters) {
      CreateParameters = createParameters;
      EditParameters   = editParameters;
    }

    /// <summary>
    /// None holds both parameters as null and is shared as the empty value.
    /// </summary>
    public static StampEditParameters None {get;} = new StampEditParameters(null, null);
  }
}
