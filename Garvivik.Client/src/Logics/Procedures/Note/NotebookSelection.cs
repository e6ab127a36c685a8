/*
 * Lists every notebook as a selection item, with the Inbox first and the rest sorted by name, and
 * moves a note to another notebook inside a transaction.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Note
{
    public class NotebookSelection : ProcedureBase
    {
        [NotNull]
        public IReadOnlyList<SelectionItem<NotebookData>> GetAll(ClientNotebookId? selectedNotebookId)
        {
            using (var repo = DbRepositories.NotebookSelection())
            {
                // With no selected id, any Inbox-flagged notebook starts selected. Sorting on the
                // negated flag puts false first, so Inbox rows come before all others.
                return (from x in repo.GetAll() select new SelectionItem<NotebookData>(x, selectedNotebookId != null ? x.NotebookId == selectedNotebookId : x.Attributes.HasFlag(NotebookAttributes.Inbox))).OrderBy(x => !x.Data.Attributes.HasFlag(NotebookAttributes.Inbox)).ThenBy(x => x.Data.Name).ToArray();
            }
        }
        public void UpdateNotebookId(ClientNoteId noteId, ClientNotebookId newNotebookId)
        {
            using (var repo = DbRepositories.NotebookSelectionWithTransaction())
            {
                repo.UpdateNotebookId(noteId, newNotebookId);
                // CompleteTransaction runs only after the move succeeds.
                repo.CompleteTransaction();
            }
        }
    }
}
