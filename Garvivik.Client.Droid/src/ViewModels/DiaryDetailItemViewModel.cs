/*
 * Shows one diary entry and its attached images. The entry is looked up by its id during
 * preparation, and that id is the only thing written to saved state. After a restore, the entry is
 * therefore fetched again rather than serialized in full. Deleting an attachment works on the id
 * from the most recent preparation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Diary;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Droid.ViewModels
{
    public class DiaryDetailItemViewModel : MessagePackViewModelBase<ClientDiaryId>
    {
        private ClientDiaryId _id;
        private DiaryDetailItem _item;
        public DiaryData Diary => _item.Diary;

        /// <summary>
        /// Falls back to a shared empty array while no entry has been loaded, so list bindings can
        /// read this before preparation finishes.
        /// </summary>
        public IReadOnlyList<AttachmentFileListItem> Images => _item?.Images ?? Array.Empty<AttachmentFileListItem>();

        private readonly DiaryDetail _model = new DiaryDetail();

        public DiaryDetailItemViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        public Task InitializeAsync(ClientDiaryId id) => PrepareAsync(id);

        /// <summary>
        /// Returns only the id. A restored instance rebuilds _item by calling GetById again in
        /// PrepareCoreAsync.
        /// </summary>
        protected override ClientDiaryId GetSerializableData()
        {
            return _id;
        }

        protected override async Task PrepareCoreAsync(ClientDiaryId id)
        {
            _id = id;
            _item = await ProfilerHelper.Run(() => _model.GetById(id), ProfilerSession);
        }

        public Task DeleteAttachmentFileAsync(ClientAttachmentFileId attachmentFileId)
        {
            // Runs the delete on the thread pool. It does not touch _item, so Images keeps the old
            // list until ReloadAsync prepares the view model again.
            return Task.Run(() => _model.DeleteAttachmentFile(_id, attachmentFileId));
        }
    }
}
