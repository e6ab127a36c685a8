/*
 * Serves the note detail view from the attachment-file repository base. Note and notebook reads
 * pass throwIfDeleted: true, and Update and Delete forward directly to the base UpdateData and
 * DeleteNote calls.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultNoteDetailRepository : DefaultAttachmentFileRepository, INoteDetailRepository
    {
        public DefaultNoteDetailRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public NoteData GetById(ClientNoteId id)
        {
            return this.GetNoteData(id, throwIfDeleted: true);
        }

        public NotebookData GetNotebookById(ClientNotebookId id)
        {
            return this.GetNotebookData(id, throwIfDeleted: true);
        }

        public void Update(NoteData data)
        {
            this.UpdateData(data);
        }

        public void Delete(ClientNoteId id, JstClientDateTime updatedAt)
        {
            this.DeleteNote(id, updatedAt);
        }
    }
}
