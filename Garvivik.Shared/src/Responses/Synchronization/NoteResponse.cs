/*
 * Describes one note for synchronization, with notebook, creator, title, a separate TitleFurigana,
 * body, optional attachment set and client modification time.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class NoteResponse: SynchronizationResponseBase, IIdentifiable<NoteId>
    {
        public NoteId NoteId { get; set; }
        public NotebookId NotebookId { get; set; }
        public UserId CreatorUserId { get; set; }
        public string Title { get; set; }
        public string TitleFurigana { get; set; }
        public string Body { get; set; }
        public AttachmentFileSetId? AttachmentFileSetId { get; set; }
        public JstClientDateTime ModifiedAt { get; set; }

        NoteId IIdentifiable<NoteId>.ObjectId => NoteId;
    }
}
