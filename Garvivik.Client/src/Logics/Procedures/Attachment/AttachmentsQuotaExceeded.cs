/*
 * Lists and removes the attachment files that the attachment file repository returns from
 * GetAttachmentFilesNotUpdated. Removal runs in one repository transaction, marks each changed
 * file set for a calendar refresh, and deletes the stored files only after the transaction
 * completes.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Logics.Procedures.Attachment
{
    public class AttachmentsQuotaExceeded : ProcedureBase
    {
        [NotNull, ItemNotNull]
        public IEnumerable<AttachmentFileListItem> GetFilesNotUploaded()
        {
            using (var repo = DbRepositories.AttachmentFile())
            {
                // Each item's Position is set to its index in the repository's order, starting at
                // 0.
                return repo.GetAttachmentFilesNotUpdated()
                    .Select((v, i) =>
                    {
                        v.Position = i;
                        return new AttachmentFileListItem(v);
                    });
            }
        }

        /// <summary>
        /// For each listed file, looks the file up in its set, deletes the record with the current
        /// client time, and queues removal of the stored file.
        /// </summary>
        public void RemoveFilesNotUploaded()
        {
            var clock = GarvivikApplication.Current.Clock.Now();
            using (var repo = DbRepositories.AttachmentFileWithTransaction())
            using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                foreach (var file in repo.GetAttachmentFilesNotUpdated())
                {
                    // Files that belong to no set are skipped and left in place.
                    if (!file.AttachmentFileSetId.HasValue) continue;

                    var set = repo.GetById(file.AttachmentFileSetId.Value);
                    var fileToRemove = set.AttachmentFiles.FirstOrDefault(x => x.AttachmentFileId == file.AttachmentFileId);
                    if (fileToRemove == null) continue;

                    repo.Delete(fileToRemove.AttachmentFileId, clock.ClientDateTime);
                    calendarUpdater.MarkAsAffected(file.AttachmentFileSetId.Value);
                    // The file operator runs after CompleteTransaction, so the stored file is
                    // removed only once the record deletion completes.
                    repo.RegisterAfterCompleteTransactionAction(
                        () => GarvivikApplication.Current.AttachmentFileOperator.Delete(fileToRemove));
                }
                repo.CompleteTransaction();
                // Refreshes every calendar entry, not only the sets marked above.
                calendarUpdater.ForceUpdateAll();
            }
        }
    }
}
