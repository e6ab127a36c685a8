/*
 * Returns the notebooks from an unfiltered query as an array, and moves one note to another
 * notebook by loading the note, changing its NotebookId and saving it through UpdateData.
 */
using Garvivik.Shared;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultNotebookSelectionRepository : DefaultDbRepositoryBase, INotebookSelectionRepository
    {
        public DefaultNotebookSelectionRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<NotebookData> GetAll()
        {
            return this.EnumerateNotebookData(null).ToArray();
        }

        /// <summary>
        /// Throws if the note is missing. ClientUpdatedAt is not touched here, unlike MoveNotes.
        /// </summary>
        public void UpdateNotebookId(ClientNoteId noteId, ClientNotebookId newNotebookId)
        {
            var target = this.GetNoteData(noteId, throwIfDeleted: true);
            // The new notebook id is stored as given; nothing here checks that a notebook with
            // that id exists.
            target.NotebookId = newNotebookId;
            this.UpdateData(target);
        }
    }
}
