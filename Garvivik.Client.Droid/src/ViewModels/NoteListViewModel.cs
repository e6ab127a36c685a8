/*
 * Presents the notes of one notebook and supports undoable swipe deletion. Preparation loads the
 * notebook, all of its notes and the inbox name. Notes is then built from that full list minus any
 * ids marked for deletion. Marking and unmarking only change what is shown. Committing deletes the
 * marked notes from storage, removes them from the set and reloads the full list. Notebook rename
 * and delete, and attachment removal, run on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Note;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using DefaultValues = Garvivik.Shared.DefaultValues;
using NotebookAttributes = Garvivik.Shared.NotebookAttributes;

namespace Garvivik.Client.Droid.ViewModels
{
    public class NoteListViewModel : MessagePackViewModelBase<ClientNotebookId>, ISwipeDeletableViewModel<ClientNoteId>
    {
        public ClientNotebookId Id { get; private set; }
        public string InboxName { get; private set; } = DefaultValues.Notebook.InboxName;
        public NotebookData Notebook { get; private set; }
        public IReadOnlyList<NoteListViewItem> Notes { get; private set; } = Array.Empty<NoteListViewItem>();
        /// <summary>
        /// Is false when the notebook is the inbox, and also false when Notebook is null, because
        /// the null result falls back to true and is then negated.
        /// </summary>
        public bool CanDeleteNotebook => !(Notebook?.Attributes.HasFlag(NotebookAttributes.Inbox) ?? true);
        private readonly NoteList _noteList = new NoteList(new MultibyteStringHelper());
        private readonly NotebookEdit _notebookEdit = new NotebookEdit();
        /// <summary>
        /// Holds ids hidden from Notes but not yet deleted. All reads and writes lock on this set,
        /// because marking happens on the caller's thread while commits run on the thread pool.
        /// </summary>
        private readonly HashSet<ClientNoteId> _idsToDelete = new HashSet<ClientNoteId>();
        /// <summary>
        /// The unfiltered list from storage. Notes is always derived from it through UpdateNotes.
        /// </summary>
        private IReadOnlyList<NoteListItem> _allNotes = Array.Empty<NoteListItem>();

        public NoteListViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        public Task InitializeAsync(ClientNotebookId id) => PrepareAsync(id);

        public Task<LogicResult<ClientNotebookId>> UpdateNotebookNameAsync(NotebookEdit.Input input)
        {
            return Task.Run(() =>
            {
                var result = _notebookEdit.CreateOrUpdate(Notebook.NotebookId, input);
                if (result.IsSucceeded)
                {
                    // Re-reads the notebook only after a successful save, so a failed rename
                    // leaves the displayed notebook unchanged.
                    Notebook = _noteList.GetByIdOrNull(Id);
                }
                return result;
            });
        }

        public Task DeleteNotebookAsync(bool deleteNotes)
        {
            return Task.Run(() =>
            {
                if (deleteNotes)
                {
                    // Depending on deleteNotes, the notebook's notes are either deleted with it or
                    // moved to the inbox.
                    _notebookEdit.DeleteWithNotes(Notebook.NotebookId);
                }
                else
                {
                    _notebookEdit.DeleteAndMoveNotesToInbox(Notebook.NotebookId);
                }
            });
        }

        public async Task SortAndReloadAsync(NoteSortType sortType)
        {
            _noteList.UpdateSortType(sortType);

            // ReloadAsync does nothing before the first preparation. In that case the new sort
            // type is only applied when preparation runs.
            await ReloadAsync();
        }

        protected override ClientNotebookId GetSerializableData()
        {
            return Id;
        }

        protected override async Task PrepareCoreAsync(ClientNotebookId data)
        {
            // Is set before the profiled load, so GetSerializableData already returns this id if
            // state is saved while loading is still in progress.
            Id = data;

            await ProfilerHelper.Run(() =>
            {
                Notebook = _noteList.GetByIdOrNull(data);
                _allNotes = _noteList.GetNotesByNotebookId(data);

                var inbox = _notebookEdit.GetInbox();
                InboxName = inbox.Name;

                UpdateNotes();
            }, ProfilerSession);
        }

        private void UpdateNotes()
        {
            lock (_idsToDelete)
            {
                // Removes marked ids from the full list. For example, notes A, B and C with B
                // marked produce items for A and C only.
                Notes= NoteListViewItem.CreateItems(
                    _allNotes.Where(x => !_idsToDelete.Contains(x.Note.NoteId)));
            }
        }

        public void MarkAsDeleted(IEnumerable<ClientNoteId> ids)
        {
            lock (_idsToDelete)
            {
                foreach (var id in ids)
                {
                    _idsToDelete.Add(id);
                }
            }
            // Is called outside the lock. UpdateNotes takes the lock itself, and Monitor locks are
            // reentrant, so calling it inside the lock would also work.
            UpdateNotes();
        }

        public void UnmarkAsDeleted(IEnumerable<ClientNoteId> ids)
        {
            lock (_idsToDelete)
            {
                foreach (var id in ids)
                {
                    _idsToDelete.Remove(id);
                }
            }
            UpdateNotes();
        }

        public async Task CommitDeletionAsync(IEnumerable<ClientNoteId> ids)
        {
            await Task.Run(() =>
            {
                lock (_idsToDelete)
                {
                    // ToArray takes a snapshot of the intersection before any Remove call. This
                    // matters when ids is _idsToDelete itself, as in the parameterless overload,
                    // because removing from a set while enumerating it would throw. Ids that were
                    // never marked are skipped.
                    foreach (var id in _idsToDelete.Intersect(ids).ToArray())
                    {
                        _noteList.Delete(id);
                        _idsToDelete.Remove(id);

                    }
                }

                // Reloads from storage after deleting, so _allNotes no longer contains the removed
                // notes even though they have also left the set.
                _allNotes = _noteList.GetNotesByNotebookId(Id);
                UpdateNotes();
            });
        }

        public Task CommitDeletionAsync()
        {
            // Commits every currently marked id by passing the set itself. The snapshot inside the
            // other overload makes this safe.
            return CommitDeletionAsync(_idsToDelete);
        }

        public Task DeleteAttachmentFileAsync(ClientNoteId noteId, ClientAttachmentFileId attachmentFileId)
        {
            return Task.Run(async () =>
            {
                _noteList.DeleteAttachmentFile(noteId, attachmentFileId);

                // Reloads so that the notes' attachment data is fetched again after the delete.
                await ReloadAsync();
            });
        }
    }
}
