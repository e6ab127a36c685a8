/*
 * Builds the note list for one notebook. Notes are filtered by raw notebook id and ordered by the
 * requested sort type, and each is bundled with its attachment files, sorted by
 * RepositorySortComparers.AttachmentFile. The class also reads the notebook and single notes,
 * deletes notes, and stores the chosen sort type in the user app preference record.
 */
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultNoteListRepository : DefaultAttachmentFileRepository, INoteListRepository
    {
        public DefaultNoteListRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<NoteListDataBundle> GetNotesByNotebookId(ClientNotebookId notebookId,
            NoteSortType sortType)
        {
            // The wrapped id is unwrapped once, so the predicate compares plain values against the
            // stored NotebookId.
            var rawNotebookId = ObjectId.UnsafeGetValue(notebookId);
            IEnumerable<NoteData> result = base.EnumerateNoteData(x => x.NotebookId == rawNotebookId);
            // UpdatedAt and CreatedAt put the newest first. Title sorts ascending, and equal
            // titles come newest-created first. Any enum value not listed throws
            // ArgumentOutOfRangeException.
            result = sortType switch
            {
                NoteSortType.UpdatedAt => result.OrderByDescending(x => x.ModifiedAt).ThenBy(x => x.NotebookId),
                NoteSortType.CreatedAt => result.OrderByDescending(x => x.ClientCreatedAt).ThenBy(x => x.NotebookId),
                NoteSortType.Title => result.OrderBy(x => x.Title).ThenByDescending(x => x.ClientCreatedAt).ThenBy(x => x.NotebookId),
                _ => throw new ArgumentOutOfRangeException(),
            };
            // ToArray runs every attachment lookup once, at call time, rather than again each time
            // the caller enumerates the result.
            return result.Select(noteData =>
            {
                AttachmentFileData[] attachmentFiles;
                if (noteData.AttachmentFileSetId != null)
                {
                    attachmentFiles = EnumerateAttachmentFileDataByAttachmentFileSetId(
                        noteData.AttachmentFileSetId.Value).ToArray();
                    Array.Sort(attachmentFiles, RepositorySortComparers.AttachmentFile);
                }
                else
                {
                    attachmentFiles = Array.Empty<AttachmentFileData>();
                }
                return new NoteListDataBundle(noteData, attachmentFiles);
            }).ToArray();
        }

        public NotebookData? GetNotebookByIdOrNull(ClientNotebookId notebookId)
        {
            return this.GetNotebookDataOrNull(notebookId, nullIfDeleted: true);
        }

        public NoteData GetById(ClientNoteId id)
        {
            return this.GetNoteData(id, throwIfDeleted: true);
        }

        public void UpdateSortType(NoteSortType sortType, JstClientDateTime updatedAt)
        {
            // First throws if no preference record is enumerated. The record is changed in place
            // and then written back with the new sort type and timestamp.
            var userAppPreference = this.EnumerateUserAppPreferenceData(null).First();
            userAppPreference.NoteSortType = sortType;
            userAppPreference.ClientUpdatedAt = updatedAt;
            this.UpdateData(userAppPreference);
        }

        public void Delete(ClientNoteId id, JstClientDateTime updatedAt)
        {
            this.DeleteNote(id, updatedAt);
        }
    }
}
