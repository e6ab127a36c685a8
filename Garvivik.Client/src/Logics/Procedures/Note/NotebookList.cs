/*
 * Builds notebook list entries that pair each notebook with its note count. The Inbox is read by
 * its id from the user context, and every other notebook is listed in name order. Profiling is
 * optional: a null session skips the profile scope, because a using block accepts null.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Procedures.Note
{
    public class NotebookList : ProcedureBase
    {
        private readonly IProfilerSession _profilerSession;


        public NotebookList(IProfilerSession profilerSession)
        {
            _profilerSession = profilerSession;
        }

        [NotNull]
        public IReadOnlyList<NotebookListItem> GetAllWithoutInbox()
        {
            using (_profilerSession?.Profile(nameof(GetAllWithoutInbox), ProfilerCategory.Logics))
            using (var repo = DbRepositories.NotebookList())
            {
                repo.RegisterParentProfilerSession(_profilerSession);
                // Runs one note-count query per notebook. ToArray forces the whole query while the
                // repository is still open; a lazy sequence would run only after the using block
                // had disposed it.
                return repo.GetAll().Where(x => !x.Attributes.HasFlag(NotebookAttributes.Inbox)).Select(x => new NotebookListItem(x, repo.GetNoteCount(x.NotebookId))).OrderBy(x => x.Notebook.Name).ToArray();
            }
        }
        [NotNull]
        public NotebookListItem GetInbox()
        {
            using (_profilerSession?.Profile(nameof(GetInbox), ProfilerCategory.Logics))
            using (var repo = DbRepositories.NotebookList())
            {
                repo.RegisterParentProfilerSession(_profilerSession);
                var data = repo.GetById(GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxNotebookId);
                // The count is taken by the id of the loaded row, within the same repository
                // scope.
                return new NotebookListItem(data, repo.GetNoteCount(data.NotebookId));
            }
        }
    }

    public class NotebookListItem
    {
        [NotNull]
        public NotebookData Notebook { get; }
        public int NoteCount { get; }
        public NotebookListItem([NotNull] NotebookData notebook, int noteCount)
        {
            Notebook = notebook;
            NoteCount = noteCount;
        }
    }
}
