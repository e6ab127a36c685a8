/*
 * Gives one static shortcut per client-side identifier type, so callers can write
 * ClientObjectId.Task instead of ClientTaskId.Default. Each shortcut returns that type's Default
 * value. The class is static and partial and keeps no state of its own.
 */
using Garvivik.Client.Repositories;

namespace Garvivik.Client;

public static partial class ClientObjectId
{
	/// <summary>
	/// Each getter is expression-bodied and has no backing field here. It reads its type's Default
	/// member on every access, so it always shows that member's current value.
	/// </summary>
	public static ClientCalendarId Calendar => ClientCalendarId.Default;
	public static ClientScheduleId Schedule => ClientScheduleId.Default;
	public static ClientCalendarLabelDefinitionId CalendarLabelDefinition => ClientCalendarLabelDefinitionId.Default;
	public static ClientDiarybookId Diarybook => ClientDiarybookId.Default;
	public static ClientNotebookId Notebook => ClientNotebookId.Default;
	public static ClientNoteFolderId NoteFolder => ClientNoteFolderId.Default;
	public static ClientAnomalyRoutineId AnomalyRoutine => ClientAnomalyRoutineId.Default;
	public static ClientRoutineId Routine => ClientRoutineId.Default;
	public static ClientTaskId Task => ClientTaskId.Default;
	public static ClientProjectId Project => ClientProjectId.Default;
	public static ClientProjectFolderId ProjectFolder => ClientProjectFolderId.Default;
	public static ClientStandaloneStampId StandaloneStamp => ClientStandaloneStampId.Default;
	public static ClientCalendarSetId CalendarSet => ClientCalendarSetId.Default;
	public static ClientExternalCalendarId ExternalCalendar => ClientExternalCalendarId.Default;
}
