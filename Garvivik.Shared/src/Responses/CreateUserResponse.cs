/*
 * Bundles the records a newly created user starts with: the user and client, preferences, special
 * object references, and initial calendar, reminder preference, diary, note and project
 * structures.
 */
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Shared.Responses
{
    public class CreateUserResponse
    {
        /// <summary>
        /// The user, client and record types come from the Synchronization namespace imported
        /// above, the same types SyncResponse delivers.
        /// </summary>
        public UserResponse User { get; set; }
        public UserClientResponse UserClient { get; set; }

        public UserPreferenceResponse UserPreference { get; set; }
        public UserAppPreferenceResponse UserAppPreference { get; set; }
        public UserSpecialObjectReferenceResponse[] UserSpecialObjectReferences { get; set; }

        /// <summary>
        /// Collections here are plain arrays, not the StandardMultiRecordResponse wrappers
        /// SyncResponse uses, and calendar set items have no array of their own.
        /// </summary>
        public CalendarResponse[] Calendars { get; set; }
        public CalendarLabelDefinitionResponse[] CalendarLabelDefinitions { get; set; }
        public CalendarSetResponse[] CalendarSets { get; set; }
        public CalendarSetItemPositionResponse[] CalendarSetItemPositions { get; set; }

        public DailyReminderPreferenceResponse[] DailyReminderPreferences { get; set; }
        public UserDefaultCalendarLabelDefinitionPreferenceResponse[] UserDefaultCalendarLabelDefinitionPreferences { get; set; }

        public DiarybookResponse[] Diarybooks { get; set; }
        public NotebookResponse[] Notebooks { get; set; }
        public NoteFolderResponse[] NoteFolders { get; set; }

        public ProjectResponse[] Projects { get; set; }
        public ProjectFolderResponse[] ProjectFolders { get; set; }
    }
}
