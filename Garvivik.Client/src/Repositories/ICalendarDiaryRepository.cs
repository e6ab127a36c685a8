/*
 * Diary storage that also serves attachments; the OrNull lookup may return null, and the date
 * range query returns a NotNull list.
 */
using System.Linq;
using System.Collections.Generic;
using Garvivik.Shared;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarDiaryRepository : IAttachmentFileRepository, IDbRepository, System.IDisposable
    {
        DiaryData GetDiaryOrNull(ClientDiaryId id);
        [NotNull] IReadOnlyList<DiaryData> GetDiaries(ClientDiarybookId diarybookId, UserDate from, UserDate to);
    }
}
