/*
 * Reads diary list bundles and loads single diaries by id, the latter under a NotNull contract.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface IDiaryListRepository : IAttachmentFileRepository
    {
        IReadOnlyList<DiaryListDataBundle> GetDiaries();

        [NotNull]
        DiaryData GetById(ClientDiaryId id);
    }
}
