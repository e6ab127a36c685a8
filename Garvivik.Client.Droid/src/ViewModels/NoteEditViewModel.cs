/*
 * Holds the editing state for creating or editing a note, keeps it across view state saves, and
 * writes it back through NoteEdit. InitializeAsync asks one of the nested EditorParameters types
 * to build the starting EditorData. It then passes the note ID, parameters and
 * NoteEditIntermediateData to PrepareAsync, and a restore reaches PrepareCoreAsync with the same
 * three values. NoteEditIntermediateData holds the unsaved title, body, notebook ID and attachment
 * list, and the methods below change it. The Notebook object itself is not saved; when it is
 * missing, it is looked up again from the stored notebook ID. Lookups and writes run through
 * Task.Run.
 */
using Android.Content;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Note;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using MessagePack;
using Nito.AsyncEx;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class NoteEditViewModel : MessagePackViewModelBase<NoteEditViewModel.SerializableData>
    {
        /// <summary>
        /// Null while creating a new note; IsCreate and IsDataChangedAsync branch on this.
        /// </summary>
        private ClientNoteId? _noteId;
        private readonly NoteEdit _noteEdit = new NoteEdit();

        private IEditorParameters? _editorParameters;
        private NoteEditIntermediateData? _intermediateData;

        public bool IsCreate => !_noteId.HasValue;
        /// <summary>
        /// Follows the intermediate notebook ID but is kept out of SerializableData.
        /// </summary>
        public NotebookData? Notebook { get; private set; }

        public string NoteTitle => _intermediateData?.Title ?? string.Empty;
        public string NoteBody => _intermediateData?.Body ?? string.Empty;
        public IReadOnlyList<IIntermediateAttachmentFile> AttachmentFiles => _intermediateData?.AttachmentFiles ?? Array.Empty<IIntermediateAttachmentFile>();

        public bool NotebookIsInbox => Notebook is { } notebook &&
            notebook.Attributes.HasFlag(NotebookAttributes.Inbox);

        public NoteEditViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        public async System.Threading.Tasks.Task InitializeAsync(IEditorParameters editorParameters)
        {
            // IInternalEditorParameters is a private nested interface, so only types declared
            // inside this class, such as the EditorParameters classes, pass this check.
            if (editorParameters is not IInternalEditorParameters parameters) {
                throw new ArgumentException($"{editorParameters.GetType().Name} は {nameof(IInternalEditorParameters)} を実装していません。", nameof(editorParameters));
            }

            var editorData = await parameters.CreateEditorAsync(ProfilerSession);

            // Set before PrepareAsync so that PrepareCoreAsync can skip its lookup when the editor
            // data already carries the notebook, as Edit does. Create and FromIntent leave it
            // null.
            Notebook = editorData.Notebook;

            await PrepareAsync(new SerializableData {
                NoteId = editorData.NoteId,
                Parameters = editorParameters,
                IntermediateData = editorData.IntermediateData,
            });
        }

        protected override SerializableData GetSerializableData()
        {
            // The note ID may be null for a new note, but the parameters and the intermediate data
            // must both exist or saving throws.
            return new SerializableData {
                NoteId = _noteId,
                Parameters = _editorParameters ?? throw GetSaveStateBeforePreparedException(),
                IntermediateData = _intermediateData ?? throw GetSaveStateBeforePreparedException(),
            };
        }

        protected override async System.Threading.Tasks.Task PrepareCoreAsync(SerializableData data)
        {
            _noteId = data.NoteId;
            _intermediateData = data.IntermediateData;
            _editorParameters = data.Parameters;
            // Null on first creation from Create or FromIntent, and after a restore, because
            // Notebook is not serialized.
            if (Notebook == null) {
                await ProfilerHelper.Run(() => Notebook = _noteEdit.GetNotebookById(_intermediateData!.NotebookId), ProfilerSession);
            }
        }

        public Task<LogicResult> UpdateAsync(string title, string body)
        {
            var input = new NoteEdit.Input(
                title, GetResourceString(Resource.String.NoteTitleEmptyMessage),
                body, GetResourceString(Resource.String.NoteBodyEmptyMessage));
            // Notebook must be set, which PrepareCoreAsync ensures. The note ID, null in create
            // mode, is passed through as is, along with the empty-title and empty-body messages
            // for NoteEdit to report.
            return Task.Run(() => _noteEdit.CreateOrUpdateAsync(_noteId, input, Notebook!.NotebookId, AttachmentFiles));
        }

        public Task<IReadOnlyList<SelectionItem<NotebookData?>>> GetNotebooksAsync()
        {
            return Task.Run(() => new NotebookSelection().GetAll(Notebook?.NotebookId));
        }

        public Task UpdateIntermediateNotebookAsync(ClientNotebookId newNotebookId)
        {
            return Task.Run(() => {
                // Both change together: the ID is what gets saved and restored, while Notebook is
                // what the screen and UpdateAsync read.
                _intermediateData!.NotebookId = newNotebookId;
                Notebook = _noteEdit.GetNotebookById(newNotebookId);
            });
        }

        public Task<LogicResult<ClientNotebookId>> CreateAndUpdateNotebookAsync(string notebookName)
        {
            return Task.Run(async () => {
                // Called with no existing ID. Only on success does the note move into the returned
                // notebook, and the result is returned either way so the caller can show a failure
                // message.
                var createResult = new NotebookEdit().CreateOrUpdate(null, new NotebookEdit.Input(notebookName, GetResourceString(Resource.String.NotebookNameEmptyMessage)));
                if (createResult.IsSucceeded) {
                    await UpdateIntermediateNotebookAsync(createResult.Data);
                }

                return createResult;
            });
        }

        public async Task<bool> IsDataChangedAsync(string title, string body)
        {
            // A new note counts as changed only by its content: a non-empty title or body, or any
            // attachment. Choosing a notebook alone does not count. Example: empty title and body
            // "a" gives true.
            if (IsCreate) {
                return !string.IsNullOrEmpty(title) || !string.IsNullOrEmpty(body)
                    || _intermediateData!.AttachmentFiles.Any();
            }

            // For an existing note, the stored copy is reloaded and compared field by field,
            // including its notebook and attachments.
            var currentNote = await Task.Run(() => _noteEdit.GetById(_noteId!.Value));

            return currentNote.Note.Title != title
                || currentNote.Note.Body != body
                || currentNote.Notebook.NotebookId != _intermediateData!.NotebookId
                || _intermediateData!.IsImageDataChanged(currentNote.AttachmentFiles);
        }

        public void AppendAttachmentFiles(IEnumerable<PickedAttachmentFile> files)
        {
            // Requires prepared state; the list is replaced with a new array rather than changed
            // in place.
            _intermediateData!.AddAttachmentFiles(files);
        }

        public void DeleteAttachmentFile(IIntermediateAttachmentFile file)
        {
            _intermediateData!.RemoveAttachmentFile(file);
        }

        public void SetIntermediateData(string title, string body)
        {
            // NoteTitle and NoteBody read back from here, and GetSerializableData saves these
            // values.
            _intermediateData!.Title = title;
            _intermediateData.Body = body;
        }

        /// <summary>
        /// Keys fix the field order in the MessagePack array; a null NoteId means create mode.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)] public ClientNoteId? NoteId { get; set; }
            [Key(1)] public IEditorParameters Parameters { get; set; } = default!;
            [Key(2)] public NoteEditIntermediateData IntermediateData { get; set; } = default!;
        }

        /// <summary>
        /// Result of CreateEditorAsync, consumed only by InitializeAsync; Create and FromIntent
        /// leave Notebook null.
        /// </summary>
        private class EditorData
        {
            public ClientNoteId? NoteId { get; set; }
            public NoteEditIntermediateData IntermediateData { get; set; } = default!;
            public NotebookData? Notebook { get; set; }
        }

        public static class EditorParameters
        {
            [MessagePackObject]
            public class Create : IInternalEditorParameters
            {
                [Key(0)] public ClientNotebookId? NotebookId { get; set; }

                /// <remarks>
                /// シリアライザー専用です。
                /// </remarks>
                [Obsolete("シリアライザー専用です。", true)]
                [JetBrains.Annotations.UsedImplicitly]
                public Create() { }

                public Create(ClientNotebookId? notebookId)
                {
                    NotebookId = notebookId;
                }

                Task<EditorData> IInternalEditorParameters.CreateEditorAsync(IProfilerSession profilerSession)
                {
                    // A null notebook ID falls back to the user's inbox notebook.
                    var notebookId = NotebookId ?? GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxNotebookId;
                    // Starts empty with no attachments and no note ID, so the view model is in
                    // create mode.
                    var intermediateData = new NoteEditIntermediateData(string.Empty, string.Empty, notebookId, Array.Empty<AttachmentFileListItem>());
                    return Task.FromResult(new EditorData { IntermediateData = intermediateData, });
                }
            }

            [MessagePackObject]
            public class Edit : IInternalEditorParameters
            {
                [Key(0)] public ClientNoteId Id { get; set; }

                private readonly NoteEdit _noteEdit = new NoteEdit();

                /// <remarks>
                /// シリアライザー専用です。
                /// </remarks>
                [Obsolete("シリアライザー専用です。", true)]
                [JetBrains.Annotations.UsedImplicitly]
                public Edit() { }

                public Edit(ClientNoteId id)
                {
                    Id = id;
                }

                async Task<EditorData> IInternalEditorParameters.CreateEditorAsync(IProfilerSession profilerSession)
                {
                    // Loads the note so the editor starts from its saved title, body, notebook and
                    // attachments. It also supplies Notebook, so PrepareCoreAsync need not look it
                    // up.
                    var note = await ProfilerHelper.Run(() => _noteEdit.GetById(Id), profilerSession);
                    var intermediateData = new NoteEditIntermediateData(note.Note.Title, note.Note.Body, note.Notebook.NotebookId, note.AttachmentFiles);
                    return new EditorData {
                        NoteId = note.Note.NoteId, IntermediateData = intermediateData, Notebook = note.Notebook,
                    };
                }
            }

            [MessagePackObject]
            public class FromIntent : IInternalEditorParameters
            {
                [Key(0)] public string? Title { get; set; }
                [Key(1)] public string? Body { get; set; }

                /// <remarks>
                /// シリアライザー専用です。
                /// </remarks>
                [Obsolete("シリアライザー専用です。", true)]
                [JetBrains.Annotations.UsedImplicitly]
                public FromIntent() { }

                public FromIntent(Intent intent)
                {
                    // Uses the shared title and falls back to the subject when no title extra is
                    // present; both may be null.
                    Title = intent.GetStringExtra(Intent.ExtraTitle) ?? intent.GetStringExtra(Intent.ExtraSubject);
                    Body = intent.GetStringExtra(Intent.ExtraText);
                }

                Task<EditorData> IInternalEditorParameters.CreateEditorAsync(IProfilerSession profilerSession)
                {
                    // Shared content always goes to the inbox notebook.
                    var notebookId = GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxNotebookId;
                    // Null extras become empty strings, and the note starts in create mode.
                    var intermediateData = new NoteEditIntermediateData(Title ?? string.Empty, Body ?? string.Empty, notebookId, Array.Empty<AttachmentFileListItem>());
                    return Task.FromResult(new EditorData { IntermediateData = intermediateData, });
                }
            }
        }

        [MessagePackObject]
        public class NoteEditIntermediateData
        {
            [Key(0)] public string Title { get; set; }
            [Key(1)] public string Body { get; set; }
            [Key(2)] public ClientNotebookId NotebookId { get; set; }
            [Key(3)] public IReadOnlyList<IIntermediateAttachmentFile> AttachmentFiles { get; set; }

            /// <remarks>
            /// シリアライザーからの呼び出しのみを想定しています。
            /// </remarks>
            [Obsolete("シリアライザーからの呼び出しのみを想定しています。", true)]
            [JetBrains.Annotations.UsedImplicitly]
            public NoteEditIntermediateData()
            {
            }

            public NoteEditIntermediateData(string title, string body, ClientNotebookId notebookId, IReadOnlyList<AttachmentFileListItem> items)
            {
                Title = title;
                Body = body;
                NotebookId = notebookId;
                // Each loaded attachment is wrapped as a LoadedAttachmentFile, so right after
                // construction the list holds only that type.
                AttachmentFiles = items.ConvertAll(x => new LoadedAttachmentFile(x));
            }

            public void AddAttachmentFiles(IEnumerable<PickedAttachmentFile> files)
            {
                // Builds a new array rather than changing the list, so references handed out
                // earlier through AttachmentFiles keep the old contents.
                AttachmentFiles = AttachmentFiles.Concat(files).ToArray();
            }

            public void RemoveAttachmentFile(IIntermediateAttachmentFile file)
            {
                // Except has set semantics: it removes every entry equal to file and also
                // collapses any repeated entries that remain.
                AttachmentFiles = AttachmentFiles.Except(new[] { file }).ToArray();
            }

            public bool IsImageDataChanged(IReadOnlyList<AttachmentFileListItem> originalAttachmentFiles)
            {
                // With no current files, the result is simply whether the original had any.
                if (AttachmentFiles.IsEmpty()) {
                    return originalAttachmentFiles.Any();
                }

                // Any current file that is not preserved counts as a change.
                if (AttachmentFiles.Any(x => !x.IsPreserved)) {
                    return true;
                }

                // A count mismatch means files were added or removed. Example: original [A, B] and
                // current [A] gives 2 against 1, so true.
                if (originalAttachmentFiles.Count != AttachmentFiles.Count()) {
                    return true;
                }

                // The set is built from the current files, and Cast throws if any of them is not a
                // LoadedAttachmentFile. Each original ID must appear in the set, so original [A,
                // B] against current [A, C] returns true at B.
                var originalAttachmentFileIds = AttachmentFiles.Cast<LoadedAttachmentFile>().Select(x => x.AttachmentFileId).ToHashSet();
                foreach (var file in originalAttachmentFiles) {
                    if (!originalAttachmentFileIds.Contains(file.AttachmentFileId)) {
                        return true;
                    }
                }

                // Same count and every original ID present means the attachments are unchanged.
                return false;
            }
        }

        private interface IInternalEditorParameters : IEditorParameters
        {
            /// <summary>
            /// Builds the starting editor state; the profiler session is passed on to
            /// ProfilerHelper for reads.
            /// </summary>
            Task<EditorData> CreateEditorAsync(IProfilerSession profilerSession);
        }
    }
}
