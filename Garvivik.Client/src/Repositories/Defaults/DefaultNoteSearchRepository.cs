/*
 * Searches notes by free text. The query becomes one Realm expression per word, plus an optional
 * creation-date floor, and EnumerateNoteData applies them. The results are then sorted in memory,
 * and each note is paired with its sorted attachment files. GetById and Delete forward to the base
 * class.
 */
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultNoteSearchRepository : DefaultAttachmentFileRepository, INoteSearchRepository
    {
        public DefaultNoteSearchRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<NoteSearchDataBundle> GetNotesByQuery(string query,
            JstClientDateTime? minimumCreatedAt, NoteSortType sortType)
        {
            // Words split on both the ASCII space and the ideographic space U+3000, and empty
            // entries are dropped. For example, foo, an ideographic space, a space and bar give
            // two terms, foo and bar. Each term is matched case-insensitively in Title or Body. A
            // blank query yields no term conditions.
            IEnumerable<System.Linq.Expressions.Expression<Func<NoteRealmObjectV1, bool>>> conditions = query
                .Split(new[] { ' ', '\u3000' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f =>
                    (System.Linq.Expressions.Expression<Func<NoteRealmObjectV1, bool>>)(x =>
                        Realms.StringExtensions.Contains(x.Title, f, StringComparison.OrdinalIgnoreCase)
                        || Realms.StringExtensions.Contains(x.Body, f, StringComparison.OrdinalIgnoreCase)));
            if (minimumCreatedAt != null)
            {
                // The value is converted before the lambda, so the expression captures a
                // DateTimeOffset that compares with the stored ClientCreatedAt rather than a
                // JstClientDateTime.
                var realmMinimumCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(minimumCreatedAt.Value);
                conditions =
                    conditions.Concat((System.Linq.Expressions.Expression<Func<NoteRealmObjectV1, bool>>)(x =>
                        x.ClientCreatedAt >= realmMinimumCreatedAt));
            }
            IEnumerable<NoteData> result = base.EnumerateNoteData(conditions);
            // The ordering matches the note list. Here results can span notebooks, so the
            // NotebookId tie-break groups notes with equal timestamps by notebook.
            result = sortType switch
            {
                NoteSortType.UpdatedAt => result.OrderByDescending(x => x.ModifiedAt).ThenBy(x => x.NotebookId),
                NoteSortType.CreatedAt => result.OrderByDescending(x => x.ClientCreatedAt).ThenBy(x => x.NotebookId),
                NoteSortType.Title => result.OrderBy(x => x.Title).ThenByDescending(x => x.ClientCreatedAt).ThenBy(x => x.NotebookId),
                _ => throw new ArgumentOutOfRangeException(),
            };
            return result.Select(noteData =>
            {
                AttachmentFileData[] attachmentFiles;
                // Notes with no attachment set skip the lookup and get the shared empty array.
                if (noteData.AttachmentFileSetId != null)
                {
                    attachmentFiles = this.EnumerateAttachmentFileDataByAttachmentFileSetId(
                        noteData.AttachmentFileSetId.Value).ToArray();
                    Array.Sort(attachmentFiles, RepositorySortComparers.AttachmentFile);
                }
                else
                {
                    attachmentFiles = Array.Empty<AttachmentFileData>();
                }
                return new NoteSearchDataBundle(noteData, attachmentFiles);
            }).ToArray();
        }

        public NoteData GetById(ClientNoteId id)
        {
            return this.GetNoteData(id, throwIfDeleted: true);
        }

        public void Delete(ClientNoteId id, JstClientDateTime updatedAt)
        {
            this.DeleteNote(id, updatedAt);
        }
    }
}
