/*
 * Serves the note editor by forwarding to the attachment-file repository base. Lookups pass
 * throwIfDeleted: true, and Insert and Update hand the NoteData unchanged to InsertData and
 * UpdateData.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultNoteEditRepository : DefaultAttachmentFileRepository, INoteEditRepository
    {
        public DefaultNoteEditRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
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

        /// <summary>
        /// Makes the same call as GetById, so both names reach one lookup.
        /// </summary>
        public NoteData GetNoteById(ClientNoteId id)
        {
            return this.GetNoteData(id, throwIfDeleted: true);
        }

        public void Insert(NoteData data)
        {
            this.InsertData(data);
        }

        public void Update(NoteData data)
        {
            this.UpdateData(data);
        }
    }
}
