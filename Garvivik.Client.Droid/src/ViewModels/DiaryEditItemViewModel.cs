/*
 * Backs a screen that edits one diary entry, found either by its id or by its date and diarybook.
 * PrepareCoreAsync asks the serialized item for a data provider, loads the entry through it, and
 * seeds Body and the attachment list. These come from saved intermediate data when present, and
 * from the loaded entry otherwise. Body edits and attachment changes are written into that
 * intermediate data. GetSerializableData returns the intermediate data paired with the original
 * item so the screen can be restored, and SaveAsync submits it. InitializeAsync must complete
 * before the editing, saving and state-saving methods run, since each of them throws while their
 * state is still null.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Diary;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// Base class is given the serializable form used to save and restore this screen's state.
    /// </summary>
    public class DiaryEditItemViewModel : MessagePackViewModelBase<DiaryEditItemViewModel.SerializableData>
    {
        private IDataProvider? _dataProvider;
        /// <summary>
        /// Loaded entry as it exists in the store; it is the baseline for IsModified and the source
        /// of id, date and diarybook on save.
        /// </summary>
        private IData? _data;
        /// <summary>
        /// Working copy of body and attachments that is serialized and saved; null until
        /// PrepareCoreAsync runs.
        /// </summary>
        private DiaryEditIntermediateData? _intermediateData;

        public IReadOnlyReactiveProperty<UserDate?> Date => _date;

        public IReadOnlyReactiveProperty<IReadOnlyList<IIntermediateAttachmentFile>> AttachmentFiles =>
            _attachmentFiles;

        /// <summary>
        /// True when the body differs from the loaded body, when any attachment is not preserved,
        /// or when the attachment ids differ from the loaded ids in order. Example: loaded with A
        /// and B, deleting B leaves [A], so the sequences differ and this yields true. Each read of
        /// this property builds a new combined property.
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsModified =>
            Body.CombineLatest(_attachmentFiles, (body, attachmentFiles) =>
                    body != (_data?.Body ?? string.Empty) ||
                    !(attachmentFiles.All(x => x.IsPreserved) &&
                      attachmentFiles.Select(x => x.AttachmentFileId)
                          .SequenceEqual(
                              _data?.AttachmentFiles.Select(x => x.AttachmentFileId).Cast<ClientAttachmentFileId?>() ??
                              Array.Empty<ClientAttachmentFileId?>())))
                .ToReadOnlyReactiveProperty();

        /// <summary>
        /// True when there is body text or at least one attachment, so an entry with only
        /// attachments can still be saved.
        /// </summary>
        public IReadOnlyReactiveProperty<bool> CanSave =>
            Body.CombineLatest(_attachmentFiles, (body, attachmentFiles) =>
                    !string.IsNullOrEmpty(body) ||
                    attachmentFiles.Any())
                .ToReadOnlyReactiveProperty();

        private readonly ReactiveProperty<UserDate?> _date = new ReactiveProperty<UserDate?>();

        /// <summary>
        /// Starts as an empty array so the combined checks above never see null before preparation.
        /// </summary>
        private readonly ReactiveProperty<IReadOnlyList<IIntermediateAttachmentFile>> _attachmentFiles =
            new ReactiveProperty<IReadOnlyList<IIntermediateAttachmentFile>>(
                Array.Empty<IIntermediateAttachmentFile>());

        public ReactiveProperty<string> Body { get; } = new ReactiveProperty<string>();

        public DiaryEditItemViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            // Mirrors every Body change into the working copy, storing null as an empty string;
            // values are skipped while the working copy is null, as before preparation.
            Body.Where(_ => _intermediateData != null)
                .Subscribe(x => _intermediateData!.Body = x ?? "")
                .AddTo(Disposables);
        }

        protected override SerializableData GetSerializableData()
        {
            // Both checks throw the base class's "saved before prepared" exception when state is
            // requested too early.
            if(_dataProvider == null)
                throw GetSaveStateBeforePreparedException();

            if(_intermediateData == null)
                throw GetSaveStateBeforePreparedException();

            return _dataProvider.GetSerializableData(_intermediateData);
        }

        public Task InitializeAsync(SerializableData data)
        {
            return PrepareAsync(data);
        }

        protected override async Task PrepareCoreAsync(SerializableData data)
        {
            var diaryItem = data.DiaryItem;

            // Only items that can create a data provider are accepted; IdDiaryItem and
            // DateDiaryItem both qualify.
            if (!(diaryItem is IDataProviderParameters dataProviderParameters))
            {
                throw new ArgumentException($"{data.DiaryItem.GetType().Name} は {nameof(IDataProviderParameters)} を実装していません。");
            }

            // Restored working state takes precedence, so edits survive re-creation instead of
            // being replaced by a fresh load.
            if (data.IntermediateData != null)
            {
                _intermediateData = data.IntermediateData;
            }

            // The store lookup happens inside CreateDataProvider and is timed by the profiler
            // session.
            await ProfilerHelper.Run(() => _dataProvider = dataProviderParameters.CreateDataProvider(),
                ProfilerSession);

            _data = _dataProvider.Data;

            // Fresh state: the loaded body, which may already include the appended text, plus each
            // loaded attachment wrapped as a LoadedAttachmentFile.
            if (_intermediateData == null)
            {
                _intermediateData = new DiaryEditIntermediateData(_data.Body, _data.AttachmentFiles);
            }

            _date.Value = _data.Date;
            // The working copy is already assigned here, so the Body subscription writes this same
            // value back into it.
            Body.Value = _intermediateData.Body;
            _attachmentFiles.Value = _intermediateData.AttachmentFiles;
        }

        /// <summary>
        /// Adds picked files after the existing ones, then updates both the working copy and the
        /// reactive list so IsModified and CanSave recompute.
        /// </summary>
        public void AppendAttachmentFiles(IEnumerable<PickedAttachmentFile> files)
        {
            if(_intermediateData == null)
                throw new InvalidOperationException($"{nameof(_intermediateData)} が null な状態で状態を変更しようとしました。");

            _attachmentFiles.Value = _intermediateData.AttachmentFiles =
                _intermediateData.AttachmentFiles.Concat(files).ToArray();
        }

        /// <summary>
        /// Removes every attachment equal to the given one; if none matches, the list is reassigned
        /// unchanged.
        /// </summary>
        public void DeleteAttachmentFile(IIntermediateAttachmentFile file)
        {
            if(_intermediateData == null)
                throw new InvalidOperationException($"{nameof(_intermediateData)} が null な状態で状態を変更しようとしました。");

            _attachmentFiles.Value = _intermediateData.AttachmentFiles =
                _intermediateData.AttachmentFiles.Where(x => !x.Equals(file)).ToArray();
        }

        /// <summary>
        /// Saves with the loaded entry's id, which is null for a new date-based entry, plus its
        /// date and diarybook, together with the working body and attachments. The create-or-update
        /// call runs on the thread pool.
        /// </summary>
        public Task<Garvivik.Client.Logics.LogicResult> SaveAsync()
        {
            if (_data == null)
            {
                throw new InvalidOperationException($"{nameof(_data)} が null な状態で状態を保存しようとしました。");
            }

            if (_intermediateData == null)
            {
                throw new InvalidOperationException($"{nameof(_intermediateData)} が null な状態で状態を保存しようとしました。");
            }
                
            // The resource string is read here, before Task.Run, on the calling thread.
            var input = new DiaryEdit.Input(_intermediateData.Body, GetResourceString(2131755069));

            return Task.Run(() => new DiaryEdit()
                .CreateOrUpdateAsync(_data.Id,
                    _data.Date,
                    input,
                    _data.DiarybookId,
                    _intermediateData.AttachmentFiles));
        }

        /// <summary>
        /// Serialized screen state: the item that identifies the entry, plus optional working
        /// state; with IntermediateData null, restoring loads the entry again.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public IDiaryItem? DiaryItem { get; set; }

            [Key(1)]
            public DiaryEditIntermediateData? IntermediateData { get; set; }
        }

        [MessagePackObject]
        public class DiaryEditIntermediateData
        {
            [Key(0)] public string Body { get; set; }

            [Key(1)] public IReadOnlyList<IIntermediateAttachmentFile> AttachmentFiles { get; set; }

            [Obsolete("シリアライザー専用です。", true)]
            [UsedImplicitly]
            public DiaryEditIntermediateData()
            {
            }

            /// <summary>
            /// Builds working state from a loaded entry, converting each list item into a
            /// LoadedAttachmentFile.
            /// </summary>
            public DiaryEditIntermediateData(string body, IReadOnlyList<AttachmentFileListItem> items)
            {
                Body = body;
                AttachmentFiles = items.ConvertAll(x => new LoadedAttachmentFile(x));
            }
        }

        /// <summary>
        /// The union keys let MessagePack serialize this interface together with its concrete
        /// struct type.
        /// </summary>
        [Union(0, typeof(IdDiaryItem))]
        [Union(1, typeof(DateDiaryItem))]
        public interface IDiaryItem
        {
            string AppendBody { get; }
        }

        /// <summary>
        /// Identifies an existing entry by its id; AppendBody is text to add to the end of its
        /// body.
        /// </summary>
        [MessagePackObject]
        public readonly struct IdDiaryItem : IDiaryItem, IDataProviderParameters
        {
            [Key(0)]
            public ClientDiaryId Id { get; }

            [Key(1)]
            public string AppendBody { get; }

            public IdDiaryItem(ClientDiaryId id, string appendBody)
            {
                Id = id;
                AppendBody = appendBody;
            }

            IDataProvider IDataProviderParameters.CreateDataProvider()
            {
                return ByIdProvider.Create(this);
            }

            public override string ToString()
            {
                return $"{GetType().Name}({Id})";
            }
        }

        /// <summary>
        /// Identifies an entry by date and diarybook, which may not exist yet.
        /// </summary>
        [MessagePackObject]
        public readonly struct DateDiaryItem : IDiaryItem, IDataProviderParameters
        {
            [Key(0)]
            public UserDate Date { get; }

            [Key(1)]
            public ClientDiarybookId DiarybookId { get; }

            [Key(2)]
            public string AppendBody { get; }

            public DateDiaryItem(UserDate date, ClientDiarybookId diarybookId, string appendBody)
            {
                Date = date;
                DiarybookId = diarybookId;
                AppendBody = appendBody;
            }

            public static readonly UserTerm Term = new UserTerm(Calendar.FirstDate, Calendar.LastDate);

            IDataProvider IDataProviderParameters.CreateDataProvider()
            {
                return ByDateProvider.Create(this);
            }

            public override string ToString()
            {
                return $"{GetType().Name}({Date}, {DiarybookId})";
            }
        }

        /// <summary>
        /// Common view of the loaded entry, whether it exists in the store or not.
        /// </summary>
        private interface IData
        {
            ClientDiaryId? Id { get; }

            ClientDiarybookId DiarybookId { get; }

            UserDate Date { get; }

            [NotNull]
            string Body { get; }

            [NotNull]
            IReadOnlyList<AttachmentFileListItem> AttachmentFiles { get; }

            string AppendBody { get; }
        }

        private interface IDataProvider
        {
            [NotNull]
            IData Data { get; }

            [NotNull]
            SerializableData GetSerializableData(in DiaryEditIntermediateData intermediateData);
        }

        private interface IDataProviderParameters : IDiaryItem
        {
            IDataProvider CreateDataProvider();
        }

        /// <summary>
        /// Provider for date-based items; it keeps the original item so it can be serialized again.
        /// </summary>
        private class ByDateProvider : IDataProvider
        {
            private readonly DateDiaryItem _diaryItem;

            private readonly IData _data;

            private ByDateProvider(in DateDiaryItem diaryItem, in IData data)
            {
                _diaryItem = diaryItem;
                _data = data;
            }

            IData IDataProvider.Data => _data;

            public SerializableData GetSerializableData(in DiaryEditIntermediateData intermediateData)
            {
                return new SerializableData
                {
                    DiaryItem = _diaryItem,
                    IntermediateData = intermediateData,
                };
            }

            /// <summary>
            /// Looks up the entry for the date and diarybook; when none exists, EmptyData stands in
            /// so a new entry can be created on save.
            /// </summary>
            public static ByDateProvider Create(in DateDiaryItem diaryItem)
            {
                var diaryEditItem = new DiaryEdit().GetByDateAndDiarybookId(diaryItem.Date, diaryItem.DiarybookId);

                IData data = diaryEditItem != null
                    ? (IData)new DiaryEditItemData(diaryEditItem, diaryItem.AppendBody)
                    : new EmptyData(diaryItem, diaryItem.AppendBody);

                return new ByDateProvider(diaryItem, data);
            }

            SerializableData IDataProvider.GetSerializableData(in DiaryEditIntermediateData intermediateData)
            {
                return GetSerializableData(intermediateData);
            }

            /// <summary>
            /// Data for an entry that does not exist yet: Id is null, there are no attachments, and
            /// the body is just the appended text.
            /// </summary>
            private class EmptyData : IData
            {
                private readonly DateDiaryItem _diaryItem;

                public EmptyData(in DateDiaryItem diaryItem, in string appendBody)
                {
                    AppendBody = appendBody;
                    _diaryItem = diaryItem;
                }

                public ClientDiaryId? Id => null;

                public ClientDiarybookId DiarybookId => _diaryItem.DiarybookId;

                public UserDate Date => _diaryItem.Date;

                public string Body => !String.IsNullOrEmpty(AppendBody) ? AppendBody! : string.Empty;

                public IReadOnlyList<AttachmentFileListItem> AttachmentFiles => Array.Empty<AttachmentFileListItem>();

                public string AppendBody { get; }
            }

            private class DiaryEditItemData : IData
            {
                private readonly DiaryEditItem _diaryEditItem;

                public DiaryEditItemData(DiaryEditItem diaryEditItem, in string appendBody)
                {
                    _diaryEditItem = diaryEditItem;
                    AppendBody = appendBody;
                }

                public ClientDiaryId? Id => _diaryEditItem.Diary.DiaryId;

                public ClientDiarybookId DiarybookId => _diaryEditItem.Diary.DiarybookId;

                public UserDate Date => _diaryEditItem.Diary.Date;

                /// <summary>
                /// The appended text follows the stored body after a blank line; for example, body
                /// "A" with append "B" gives "A\n\nB", and an empty append leaves "A".
                /// </summary>
                public string Body =>
                    _diaryEditItem.Diary.Body +
                    (string.IsNullOrEmpty(AppendBody) ? string.Empty : "\n\n" + AppendBody);

                public IReadOnlyList<AttachmentFileListItem> AttachmentFiles => _diaryEditItem.AttachmentFiles;

                public string AppendBody { get; }
            }
        }

        /// <summary>
        /// Provider for id-based items that also serves as its own data, so Data returns this.
        /// </summary>
        private class ByIdProvider : IDataProvider, IData
        {
            private readonly IdDiaryItem _diaryItem;

            #region IData member
            
            private readonly DiaryEditItem _diaryEditItem;

            public ClientDiaryId? Id => _diaryEditItem.Diary.DiaryId;

            public ClientDiarybookId DiarybookId => _diaryEditItem.Diary.DiarybookId;

            public UserDate Date => _diaryEditItem.Diary.Date;

            /// <summary>
            /// Same joining rule as the date-based data: the appended text follows a blank line, or
            /// nothing is added when it is empty.
            /// </summary>
            public string Body =>
                _diaryEditItem.Diary.Body +
                (string.IsNullOrEmpty(AppendBody) ? string.Empty : "\n\n" + AppendBody);

            public IReadOnlyList<AttachmentFileListItem> AttachmentFiles => _diaryEditItem.AttachmentFiles;

            public string AppendBody => _diaryItem.AppendBody;

            IData IDataProvider.Data => this;
            
            #endregion

            private ByIdProvider(in IdDiaryItem diaryItem, in DiaryEditItem diaryEditItem)
            {
                _diaryItem = diaryItem;
                _diaryEditItem = diaryEditItem;
            }

            public SerializableData GetSerializableData(in DiaryEditIntermediateData intermediateData)
            {
                return new SerializableData
                {
                    DiaryItem = _diaryItem,
                    IntermediateData = intermediateData,
                };
            }

            /// <summary>
            /// Loads the entry by id while building the provider.
            /// </summary>
            public static ByIdProvider Create(in IdDiaryItem diaryItem)
            {
                var diaryEditItem = new DiaryEdit().GetById(diaryItem.Id);

                return new ByIdProvider(diaryItem, diaryEditItem);
            }

            SerializableData IDataProvider.GetSerializableData(in DiaryEditIntermediateData intermediateData)
            {
                return GetSerializableData(intermediateData);
            }
        }
    }
}
