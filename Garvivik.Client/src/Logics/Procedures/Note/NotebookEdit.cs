/*
 * Creates, renames and deletes notebooks through the notebook-edit repository. Each write opens a
 * transactional repository, does every step on it and calls CompleteTransaction last, so a throw
 * part way through never reaches that call. CreateOrUpdate checks Input before any repository
 * work. Both delete methods refuse the Inbox notebook and then either delete its notes or move
 * them to the Inbox.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Note
{
    public class NotebookEdit : ProcedureBase
    {
        [NotNull]
        public NotebookData GetInbox()
        {
            using (var repo = DbRepositories.NotebookEdit())
            {
                // The Inbox id comes from the current user context, not from a notebook flag.
                return repo.GetById(GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxNotebookId);
            }
        }
        public LogicResult<ClientNotebookId> CreateOrUpdate(ClientNotebookId? id, Input input)
        {
            var vr = input.Validate();
            // A failed validation is passed back as a ClientNotebookId result holding the default
            // id, and nothing is written.
            if (!vr.IsSucceeded) return vr.OfType<ClientNotebookId>(default);

            // One timestamp serves as both the created and updated time of a new notebook.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            if (id is null)
            {
                using (var repo = DbRepositories.NotebookEditWithTransaction())
                {
                    // New notebooks go into the Inbox note folder with no attribute flags, so they
                    // never carry the Inbox flag and both delete methods accept them.
                    id = repo.Insert(new NotebookData()
                    {
                        NoteFolderId = GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxNoteFolderId,
                        Name = input.Name,
                        Attributes = 0,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = null,
                    });
                    repo.CompleteTransaction();
                }

                return LogicResult.Success(id.Value);
            }
            else
            {
                using (var repo = DbRepositories.NotebookEditWithTransaction())
                {
                    // Only Name and ClientUpdatedAt change; the folder, attributes and created
                    // time of the loaded row are written back as they were.
                    var data = repo.GetById(id.Value);
                    data.Name = input.Name;
                    data.ClientUpdatedAt = now;
                    repo.Update(data);
                    repo.CompleteTransaction();
                }
                return LogicResult.Success(id.Value);
            }
        }
        public void DeleteWithNotes(ClientNotebookId id)
        {
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            var af = AttachmentFileEdit.CreateInstance();
            using (var repo = DbRepositories.NotebookEditWithTransaction())
            {
                var notebook = repo.GetById(id);
                // The Inbox check happens before any delete, so a refused call leaves the
                // transaction uncompleted and nothing deleted.
                if (notebook.Attributes.HasFlag(NotebookAttributes.Inbox))
                {
                    throw new ArgumentException("Inbox の Notebook は削除できません。", nameof(id));
                }
                repo.Delete(id, now);
                // Each note gets the same timestamp as the notebook. Passing an empty file list
                // together with this repository clears the note's attachment set inside the same
                // transaction.
                foreach (var note in repo.GetNotesByNotebookId(id))
                {
                    repo.Delete(note.NoteId, now);
                    af.CreateOrUpdateOrDelete(note.AttachmentFileSetId, AttachmentTargetType.Note, new IAttachmentFile[0], now, repo);
                }
                repo.CompleteTransaction();
            }
        }
        public void DeleteAndMoveNotesToInbox(ClientNotebookId id)
        {
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.NotebookEditWithTransaction())
            {
                var notebook = repo.GetById(id);
                if (notebook.Attributes.HasFlag(NotebookAttributes.Inbox))
                {
                    throw new ArgumentException("Inbox の Notebook は削除できません。", nameof(id));
                }
                var inboxId = GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxNotebookId;
                repo.Delete(id, now);
                // The notes are moved, stamped with the same time as the notebook delete, so they
                // end up in the Inbox instead of being deleted.
                repo.MoveNotes(id, inboxId, now);
                repo.CompleteTransaction();
            }
        }

        public class Input
        {
            public string Name { get; }
            /// <summary>
            /// A display label that is passed to the required-text validator together with Name.
            /// </summary>
            public string NameDisplayName { get; }

            public Input(string name, string nameDisplayName)
            {
                Name = name;
                NameDisplayName = nameDisplayName;
            }
            public LogicResult Validate()
            {
                // Returns the validator's failure as it is; only a passing check reaches the
                // success result.
                var vr = GeneralValidator.ValidateRequiredText(this.Name, this.NameDisplayName, TextValidationType.Text);
                if (!vr.IsSucceeded) return vr;

                return LogicResult.Success();
            }
        }
    }
}
