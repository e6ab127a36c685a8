/*
 * Declares read-only notebook listing storage: all notebooks, one by id, and a note count per
 * notebook.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface INotebookListRepository : IDbRepository
    {
        [NotNull] IReadOnlyList<NotebookData> GetAll();
        /// <summary>
        /// Unlike GetAll, this result carries no [NotNull] annotation.
        /// </summary>
        NotebookData GetById(ClientNotebookId id);
        int GetNoteCount(ClientNotebookId id);
    }
}
