/*
 * Backs notebook editing by reading, inserting, updating and deleting notebooks and their notes
 * through the attachment-file repository base. MoveNotes reassigns the notes of one notebook to
 * another and stamps each with the same update time.
 */
using Garvivik.Shared;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultNotebookEditRepository : DefaultAttachmentFileRepository, INotebookEditRepository
    {
        public DefaultNotebookEditRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public NotebookData GetById(ClientNotebookId id)
        {
            return this.GetNotebookData(id, throwIfDeleted: true);
        }

        public IReadOnlyList<NoteData> GetNotesByNotebookId(ClientNotebookId id)
        {
            // ToArray materializes the query, so callers receive a snapshot rather than a live
            // query.
            return this.EnumerateNoteDataByNotebookId(id).ToArray();
        }

        public ClientNotebookId Insert(NotebookData data)
        {
            return this.InsertData(data);
        }

        public void Update(NotebookData data)
        {
            this.UpdateData(data);
        }

        public void Delete(ClientNotebookId id, JstClientDateTime updatedAt)
        {
            this.DeleteNotebook(id, updatedAt);
        }

        public void Delete(ClientNoteId id, JstClientDateTime updatedAt)
        {
            this.DeleteNote(id, updatedAt);
        }

        public void MoveNotes(ClientNotebookId fromId, ClientNotebookId toId, JstClientDateTime updatedAt)
        {
            // The loop walks that snapshot array, so changing NotebookId and saving each note
            // cannot change the set being enumerated. A source notebook with no notes produces no
            // updates.
            foreach (var noteData in this.GetNotesByNotebookId(fromId))
            {
                noteData.NotebookId = toId;
                noteData.ClientUpdatedAt = updatedAt;
                this.UpdateData(noteData);
            }
        }
    }
}
