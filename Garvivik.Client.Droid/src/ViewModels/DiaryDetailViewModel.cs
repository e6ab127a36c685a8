/*
 * Backs a diary detail pager. It loads a list of diary entries, either every entry or only a given
 * set of ids, keeps their ids and dates in display order, and tracks which position is selected.
 * PrepareCoreAsync fills that list from the serialized state, and GetSerializableData writes the
 * selection, the id filter and the IdsToView flag back, so the view can be rebuilt at the same
 * entry. The position-based getters and TitleSettings all read that same list, so they need
 * PrepareCoreAsync to have run first. Deletion and attachment appends go straight to the model on
 * a background thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Diary;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Client.Droid.Infrastructures;
using static Garvivik.Client.Droid.Diagnostics.ProfilerHelper;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.ViewModels
{
    public class DiaryDetailViewModel : MessagePackViewModelBase<DiaryDetailViewModel.SerializableData>
    {
        /// <summary>
        /// Id and date of each loaded entry, in the order the model returned them; every position
        /// taken by the getters indexes this list.
        /// </summary>
        private IReadOnlyList<(ClientDiaryId Id, UserDate Date)> _diaryData;
        public ClientDiaryId SelectId => _diaryData[SelectedPosition].Id;
        public IReadOnlyList<ClientDiaryId> TargetIds { get; private set; }
        public IReadOnlyList<UserDate> TargetDates { get; private set; }
        public bool IdsToView { get; set; }
        public int ItemCount => _diaryData.Count;
        public int SelectedPosition { get; private set; }
        private readonly Garvivik.Client.Logics.Procedures.Diary.DiaryDetail _model = new Garvivik.Client.Logics.Procedures.Diary.DiaryDetail();
        private readonly float _longTitleFontSize = ViewHelper.SpToPixels(13.3f);
        private readonly float _shortTitleFontSize = ViewHelper.SpToPixels(20f);

        public DiaryDetailViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        public Task InitializeAsync(SerializableData data)
        {
            return PrepareAsync(data);
        }

        protected override SerializableData GetSerializableData()
        {
            // A negative SelectedPosition is saved as the default id, so nothing is selected on
            // restore; TargetIds is copied into an array and stays null when unset.
            return new SerializableData()
            {
                SelectId = SelectedPosition >= 0 ? SelectId : default(ClientDiaryId),
                TargetIds = TargetIds?.ToArray(),
                IdsToView = IdsToView
            };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            return Run(() =>
            {
                IReadOnlyList<DiaryDetailItem> items;
                // A null or empty id list means no filter, so every diary entry is loaded.
                if (data.TargetIds is null || data.TargetIds.IsEmpty())
                {
                    items = _model.GetAll();
                }
                else
                {
                    items = _model.GetByIds(data.TargetIds.ToImmutableHashSet());
                }

                _diaryData = items.Select(x => (x.Diary.DiaryId, x.Diary.Date)).ToArray();
                TargetDates = _diaryData.Select(x => x.Date).ToArray();
                // The selection is the index of the entry whose id equals the saved SelectId;
                // GetSerializableData treats a negative result as no selection.
                SelectedPosition = items.IndexOf(data.SelectId, (x, y) => x.Diary.DiaryId == y);
                IdsToView = data.IdsToView;
                TargetIds = data.TargetIds;
            }, ProfilerSession);
        }

        public bool GetIsTutorialShown()
        {
            return GarvivikApplication.Current.PreferencesStorage.GetHintShownOnViews().HasFlag(ViewsToShowHint.DiaryDetailOrEdit);
        }

        public void UpdateTutorialShown()
        {
            GarvivikApplication.Current.PreferencesStorage.AddHintShownOnView(ViewsToShowHint.DiaryDetailOrEdit);
        }

        public ClientDiaryId GetTargetId(int position)
        {
            return _diaryData[position].Id;
        }

        public void SetPosition(int position)
        {
            SelectedPosition = position;
        }

        public void SetPosition(UserDate date)
        {
            SetPosition(_diaryData.IndexOf(date, (x, y) => x.Date == y));
        }

        public (string Title, float FontSize) TitleSettings(int position)
        {
            var date = _diaryData[position].Date;
            // Entries from the clock's current year get the shorter text with the day at 20sp;
            // entries from any other year get the long text at 13.3sp.
            return date.Year == GarvivikApplication.Current.Clock.Now().UserDate.Year
                ? (UserDateExtensions.ToShortWithDayString(date), _shortTitleFontSize)
                : (UserDateExtensions.ToLongString(date), _longTitleFontSize)
                  ;
        }

        public UserDate GetDate(int position)
        {
            return _diaryData[position].Date;
        }

        /// <summary>
        /// Deletes through the model on the thread pool; _diaryData is not changed, so positions
        /// still include the removed id until the data is prepared again.
        /// </summary>
        public Task RemoveItem(ClientDiaryId id)
        {
            return Task.Run(() =>
            {
                _model.Delete(id);
            });
        }

        public async Task AppendAttachmentFilesAsync(ClientDiaryId id, IReadOnlyList<PickedAttachmentFile> files)
        {
            await Task.Run(() =>
            {
                _model.AppendAttachmentFiles(id, files);
            });
        }

        /// <summary>
        /// The key indices fix the serialized layout, so changing or reusing a key breaks reading
        /// state saved earlier.
        /// </summary>
        [MessagePackObject(false)]
        public class SerializableData
        {
            [Key(0)]
            public ClientDiaryId SelectId { get; set; }
            [Key(1)]
            public IReadOnlyList<ClientDiaryId> TargetIds { get; set; }
            [Key(2)]
            public bool IdsToView { get; set; }
        }
    }
}
