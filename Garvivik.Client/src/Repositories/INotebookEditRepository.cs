/*
 * Declares notebook editing storage: load, insert and update notebooks, list a notebook's notes,
 * delete notebooks or notes, and move notes between notebooks.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface INotebookEditRepository : IAttachmentFileRepository
    {
        [NotNull] NotebookData GetById(ClientNotebookId id);
        IReadOnlyList<NoteData> GetNotesByNotebookId(ClientNotebookId id);
        ClientNotebookId Insert(NotebookData data);
        void Update(NotebookData data);
        void Delete(ClientNotebookId id, JstClientDateTime updatedAt);
        /// <summary>
        /// This overload takes a ClientNoteId, so overload resolution picks it for notes instead of
        /// the notebook Delete.
        /// </summary>
        void Delete(ClientNoteId id, JstClientDateTime updatedAt);
        void MoveNotes(ClientNotebookId fromId, ClientNotebookId toId, JstClientDateTime updatedAt);
    }
}
