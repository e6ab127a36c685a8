/*
 * Carries one note in a synchronization request keyed by a plain NoteId: its notebook, creator,
 * title, body, optional attachment set and modification time.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class NoteRequest : SynchronizationRequestBase, IIdentifiable<NoteId>
    {
        public NoteId NoteId { get; set; }
        NoteId IIdentifiable<NoteId>.ObjectId => NoteId;
        public RequestProperty<NotebookId> NotebookId { get; set; }
        public RequestProperty<UserId> CreatorUserId { get; set; }
        public RequestProperty<string> Title { get; set; }
        public RequestProperty<string> Body { get; set; }
        /// <summary>
        /// The id is nullable, so a note can be sent with no attachment set id.
        /// </summary>
        public RequestProperty<AttachmentFileSetId?> AttachmentFileSetId { get; set; }
        public RequestProperty<JstClientDateTime> ModifiedAt { get; set; }
    }
}
