/*
 * Declares storage for choosing a notebook: list all notebooks and reassign a note to another
 * notebook.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface INotebookSelectionRepository : IDbRepository
    {
        [NotNull] IReadOnlyList<NotebookData> GetAll();
        void UpdateNotebookId(ClientNoteId noteId, ClientNotebookId newNotebookId);
    }
}
