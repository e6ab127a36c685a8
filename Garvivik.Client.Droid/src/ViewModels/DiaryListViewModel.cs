/*
 * Keeps the full diary list as view items for the list screen. Preparing reads every diary through
 * DiaryList and rebuilds Items in one step. Nothing needs to be saved for restore, so the
 * serialized data is an empty object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Procedures.Diary;
using MessagePack;

#nullable enable

namespace Garvivik.Client.Droid.ViewModels
{
    public class DiaryListViewModel: MessagePackViewModelBase<DiaryListViewModel.SerializableData>
    {
        /// <summary>
        /// Replaced as a whole by PrepareCoreAsync, never changed in place; it stays empty until
        /// the first prepare.
        /// </summary>
        public IReadOnlyList<DiaryListViewItem> Items { get; private set; } = Array.Empty<DiaryListViewItem>();

        private readonly DiaryList _diaryList = new DiaryList();

        public DiaryListViewModel(IViewStateLifecycle lifecycle): base(lifecycle)
        {
        }

        public Task InitializeAsync() => PrepareAsync(new SerializableData());

        protected override SerializableData GetSerializableData() => new SerializableData();

        /// <summary>
        /// Reads all diaries and groups them by month under the profiler session.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data) => ProfilerHelper.Run(() => { Items = DiaryListViewItem.CreateItems(_diaryList.GetAll()); }, ProfilerSession);

        /// <summary>
        /// Runs the deletion on the thread pool; Items is not rebuilt here, so the list keeps the
        /// old attachments until it is prepared again.
        /// </summary>
        public Task DeleteAttachmentFileAsync(ClientDiaryId diaryId, ClientAttachmentFileId attachmentFileId) => Task.Run(()
            => _diaryList.DeleteAttachmentFile(diaryId, attachmentFileId)
        );

        [MessagePackObject]
        public class SerializableData
        {
        }
    }
}

#nullable disable
