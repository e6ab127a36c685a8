using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized special object reference: a reference type paired with an id that may be one of
    /// seven object kinds.
    /// </summary>
    public class UserSpecialObjectReferenceResponse : SynchronizationResponseBase, IIdentifiable<UserSpecialObjectReferenceId>
    {
        /// <summary>
        /// Explicit implementation: this interface ObjectId returns UserSpecialObjectReferenceId,
        /// not the public ObjectId property declared below; the two share a name but differ in type
        /// and value.
        /// </summary>
        UserSpecialObjectReferenceId IIdentifiable<UserSpecialObjectReferenceId>.ObjectId => this.UserSpecialObjectReferenceId;
        public UserSpecialObjectReferenceId UserSpecialObjectReferenceId { get; set; }
        public SpecialObjectReferenceType ObjectReferenceType { get; set; }
        /// <summary>
        /// Type parameters limit this id to calendar, project folder, project, note folder,
        /// notebook, diarybook or calendar set ids.
        /// </summary>
        public AnyOfObjectId<CalendarId, ProjectFolderId, ProjectId, NoteFolderId, NotebookId, DiarybookId, CalendarSetId> ObjectId { get; set; }
    }
}
