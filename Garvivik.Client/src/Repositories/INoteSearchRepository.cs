/*
 * Declares note search storage: query by text, optional earliest creation time and sort order,
 * look up one note, and delete one with an update time.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface INoteSearchRepository : IAttachmentFileRepository
    {
        IReadOnlyList<NoteSearchDataBundle> GetNotesByQuery(
            string query,
            JstClientDateTime? minimumCreatedAt,
            NoteSortType sortType
        );
        [NotNull] NoteData GetById(ClientNoteId id);
        void Delete(ClientNoteId id, JstClientDateTime updatedAt);
    }
}
