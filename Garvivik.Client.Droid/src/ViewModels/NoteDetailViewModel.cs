/*
 * Loads one note, with its notebook and attachment list, for the detail screen and runs the edits
 * made there on worker threads. PrepareCoreAsync is the single loading path: it records the note
 * id and fills Notebook, Note and AttachmentFiles from one NoteDetail lookup. GetSerializableData
 * returns that id to the MessagePack base class. Moving the note or deleting an attachment calls
 * ReloadAsync afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Note;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Droid.ViewModels
{
    public class NoteDetailViewModel : MessagePackViewModelBase<ClientNoteId>
    {
        public ClientNoteId Id { get; private set; }

        public NotebookData Notebook { get; private set; }

        /// <summary>
        /// Null-safe: with no notebook loaded the comparison with true yields false instead of
        /// null.
        /// </summary>
        public bool NotebookIsInbox => Notebook?.Attributes.HasFlag(Shared.NotebookAttributes.Inbox) == true;

        public NoteData Note { get; private set; }

        [NotNull]
        public IReadOnlyList<AttachmentFileListItem> AttachmentFiles { get; set; } = Array.Empty<AttachmentFileListItem>();

        private readonly NoteDetail _noteDetail = new NoteDetail();

        public NoteDetailViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        /// <summary>
        /// Only forwards to the base PrepareAsync, which is expected to reach PrepareCoreAsync with
        /// the same id.
        /// </summary>
        public Task InitializeAsync(ClientNoteId id) => PrepareAsync(id);

        protected override ClientNoteId GetSerializableData() => Id;

        protected override async Task PrepareCoreAsync(ClientNoteId data)
        {
            Id = data;

            // All three properties are assigned from one GetById result, so notebook, note and
            // attachments come from a single read.
            await ProfilerHelper.Run(() =>
            {
                var result = _noteDetail.GetById(data);

                Notebook = result.Notebook;
                Note = result.Note;
                AttachmentFiles = result.AttachmentFiles;
            }, ProfilerSession);
        }

        public Task DeleteNoteAsync() => Task.Run(() => _noteDetail.Delete(Id));

        /// <summary>
        /// The current notebook id is passed along, presumably so the selection list can mark the
        /// note's present notebook; it is null when no notebook is loaded.
        /// </summary>
        public Task<IReadOnlyList<SelectionItem<NotebookData>>> GetNotebooks()
            => Task.Run(() => new NotebookSelection().GetAll(Notebook?.NotebookId));

        public Task UpdateNotebookAsync(ClientNotebookId newNotebookId) => Task.Run(async () =>
        {
            new NotebookSelection().UpdateNotebookId(Id, newNotebookId);
            await ReloadAsync();
        });

        /// <summary>
        /// Creates a notebook with a null id, which makes CreateOrUpdate add a new one. The
        /// localized inbox name goes into the input. The note moves only if creation succeeds, and
        /// the result is returned either way so the caller can report a failure.
        /// </summary>
        public Task<LogicResult<ClientNotebookId>> CreateAndUpdateNotebookAsync(string notebookName) => Task.Run(async () =>
        {
            var createResult = new NotebookEdit().CreateOrUpdate(
                null,
                new NotebookEdit.Input(notebookName, GetResourceString(Resource.String.NoteDetailNotebookListInboxName)));

            if (createResult.IsSucceeded)
            {
                await UpdateNotebookAsync(createResult.Data);
            }

            return createResult;
        });

        public async Task AppendAttachmentFilesAsync(IReadOnlyList<PickedAttachmentFile> files) => await Task.Run(() =>
            _noteDetail.AppendAttachmentFiles(Id, files));

        public Task DeleteAttachmentFileAsync(ClientAttachmentFileId attachmentFileId) => Task.Run(async () =>
        {
            // Reloading after the delete keeps AttachmentFiles in step with storage.
            _noteDetail.DeleteAttachmentFile(Id, attachmentFileId);
            await ReloadAsync();
        });
    }
}
