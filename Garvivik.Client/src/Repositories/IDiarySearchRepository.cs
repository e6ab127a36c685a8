/*
 * Searches diaries by query text with a nullable earliest date, and loads a single diary by id
 * under a NotNull contract.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface IDiarySearchRepository : IAttachmentFileRepository
    {
        IReadOnlyList<DiarySearchDataBundle> GetDiariesByQuery(string query, UserDate? minimumDate);
        [NotNull]
        DiaryData GetById(ClientDiaryId id);
    }
}
