/*
 * Reads diaries as bundles or singly by id, updates and deletes them, and fetches attachment files
 * for an attachment file set id.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface IDiaryDetailRepository : IAttachmentFileRepository
    {
        IReadOnlyList<DiaryDetailDataBundle> GetDiaries();

        [NotNull]
        DiaryData GetById(ClientDiaryId id);

        void Update(DiaryData diary);
        void Delete(ClientDiaryId id, JstClientDateTime updatedAt);

        /// <summary>
        /// Accepts a null set id. The returned array carries no NotNull contract.
        /// </summary>
        AttachmentFileData[] GetAttachmentFiles(ClientAttachmentFileSetId? attachmentFileSetId);
    }
}
