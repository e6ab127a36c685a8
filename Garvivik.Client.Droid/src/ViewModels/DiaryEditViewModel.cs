/*
 * Drives the diary edit screen through one view source that decides which diary items exist and
 * which one is selected. InitializeAsync passes the incoming or saved parameters to the base
 * PrepareAsync, which reaches PrepareCoreAsync. There the parameter type (ByDate, ByFixedDate or
 * ById) builds its matching view source, and the dates that have a diary are loaded. When state is
 * saved, the view source turns itself back into the same parameter type, so saving and restoring
 * form a round trip through MessagePack. Until preparation finishes, the source is null and the
 * members below fall back to defaults.
 */
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Diary;
using Garvivik.Shared;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class DiaryEditViewModel : MessagePackViewModelBase<DiaryEditViewModel.ISerializableData>
    {
        /// <summary>
        /// Null until PrepareCoreAsync runs; every member below checks it and falls back to a
        /// default instead of throwing, except GetSerializableData.
        /// </summary>
        private IViewSource? _viewSource;

        public int ItemCount => _viewSource?.ItemCount ?? 0;

        public int SelectedPosition => _viewSource?.SelectedPosition ?? 0;

        /// <summary>
        /// False before preparation, when the count is 0, and for the fixed-date and id sources,
        /// whose count is always 1.
        /// </summary>
        public bool HasMultipleItems => ItemCount > 1;

        public IReadOnlyList<UserDate> DatesHasDiary { get; private set; } = Array.Empty<UserDate>();

        public DiaryEditViewModel(Infrastructures.IViewStateLifecycle lifecycle) : base(lifecycle) { }

        public Task InitializeAsync(ISerializableData data)
        {
            return PrepareAsync(data);
        }

        protected override ISerializableData? GetSerializableData()
        {
            var parameters = _viewSource?.ToParameters();
            // Null means preparation has not happened, so there is nothing to save and the base
            // class's exception is thrown instead of saving empty state.
            if(parameters == null)
            {
                throw GetSaveStateBeforePreparedException();
            }
            return parameters;
        }

        protected override async Task PrepareCoreAsync(ISerializableData data)
        {
            // The nested SerializableData classes implement IViewSourceParameters; any other
            // ISerializableData is rejected here with an ArgumentException.
            if(data is not IViewSourceParameters parameter)
            {
                throw new ArgumentException($"{data.GetType().Name} は {nameof(IViewSourceParameters)} を実装していません。");
            }
            // Both the view source and the list of diary dates are built inside the profiler run
            // for ProfilerSession.
            await ProfilerHelper.Run(() =>
            {
                _viewSource = parameter.CreateViewSource();
                DatesHasDiary = new DiaryEdit().GetDatesHasDiary();
            }, ProfilerSession);
        }

        public bool GetIsTutorialShown()
        {
            // Reads the stored hint flags and tests only the DiaryDetailOrEdit bit, so hints
            // recorded for other views do not count.
            return GarvivikApplication.Current.PreferencesStorage.GetHintShownOnViews().HasFlag(ViewsToShowHint.DiaryDetailOrEdit);
        }

        public void UpdateTutorialShown()
        {
            // Records the DiaryDetailOrEdit hint in preferences, which GetIsTutorialShown then
            // reads as shown.
            GarvivikApplication.Current.PreferencesStorage.AddHintShownOnView(ViewsToShowHint.DiaryDetailOrEdit);
        }

        public DiaryEditItemViewModel.IDiaryItem? GetItem(int position)
        {
            // Returns null before preparation; otherwise the view source's indexer decides, and
            // the single-item sources ignore the position.
            return _viewSource?[position];
        }

        public int GetPosition(DiaryEditItemViewModel.IDiaryItem item)
        {
            // Gives -1 both before preparation and when the source does not contain the item.
            return _viewSource?.IndexOf(item) ?? -1;
        }

        public void SelectPosition(int position)
        {
            if (_viewSource == null) { return; }
            // The fixed-date and id sources ignore this setter, so their selection stays at 0.
            _viewSource.SelectedPosition = position;
        }

        public void SelectPosition(UserDate date)
        {
            if (_viewSource == null) { return; }
            // The fixed-date and id sources return 0 for any date, so this selects their only
            // item.
            _viewSource.SelectedPosition = _viewSource.IndexOf(date);
        }

        partial class ByDateViewSource : IViewSource
        {
            private static readonly UserTerm _term = DiaryEditItemViewModel.DateDiaryItem.Term;

            private readonly ClientDiarybookId _diarybookId;

            /// <summary>
            /// Not readonly, unlike the fixed-date source's date; ToParameters saves whatever value
            /// it holds at the time state is saved.
            /// </summary>
            private UserDate _selectedDate;

            public string AppendBody { get; }

            public ByDateViewSource(in UserDate selectedDate, in ClientDiarybookId diarybookId, in string appendBody)
            {
                _selectedDate = selectedDate;
                _diarybookId = diarybookId;
                AppendBody = appendBody;
            }

            public IViewSourceParameters ToParameters()
            {
                // Saves the date, diarybook and appended text; ByDate.CreateViewSource rebuilds a
                // ByDateViewSource from them on restore.
                return new SerializableData.ByDate(_selectedDate, _diarybookId, AppendBody);
            }
        }

        /// <summary>
        /// Always exposes exactly one item for one diarybook on one date, and its selection cannot
        /// move.
        /// </summary>
        class ByFixedDateViewSource : IViewSource
        {
            private readonly UserDate _date;

            private readonly ClientDiarybookId _diarybookId;

            public int ItemCount => 1;

            public int SelectedPosition { get => 0; set { } }

            public string AppendBody { get; }

            /// <summary>
            /// Builds a new DateDiaryItem on every call whatever the position, so IndexOf below
            /// compares values rather than references.
            /// </summary>
            public DiaryEditItemViewModel.IDiaryItem this[int position] => new DiaryEditItemViewModel.DateDiaryItem(_date, _diarybookId, AppendBody);

            public ByFixedDateViewSource(in UserDate date, in ClientDiarybookId diarybookId, in string appendBody)
            {
                _date = date;
                _diarybookId = diarybookId;
                AppendBody = appendBody;
            }

            public int IndexOf(DiaryEditItemViewModel.IDiaryItem item)
            {
                // Matches on type, diarybook and date; an item from another diarybook on the same
                // date gives -1.
                if (item is DiaryEditItemViewModel.DateDiaryItem dateItem && dateItem.DiarybookId == _diarybookId && dateItem.Date == _date)
                {
                    return 0;
                }
                return -1;
            }

            public int IndexOf(UserDate date) => 0;

            public IViewSourceParameters ToParameters() => new SerializableData.ByFixedDate(_date, _diarybookId, AppendBody);
        }

        /// <summary>
        /// Single-item source for one diary identified by its id; as with the fixed-date source,
        /// the selection stays at 0.
        /// </summary>
        class ByIdViewSource : IViewSource
        {
            private readonly ClientDiaryId _id;

            public int ItemCount => 1;

            public int SelectedPosition { get => 0; set { } }

            public string AppendBody { get; }

            public DiaryEditItemViewModel.IDiaryItem this[int position] => new DiaryEditItemViewModel.IdDiaryItem(_id, AppendBody);

            public ByIdViewSource(in ClientDiaryId id, in string appendBody)
            {
                _id = id;
                AppendBody = appendBody;
            }

            public int IndexOf(DiaryEditItemViewModel.IDiaryItem item)
            {
                // Items of another type or with a different id are not found; each indexer call
                // makes a new IdDiaryItem, so comparison is by Id.
                if (item is not DiaryEditItemViewModel.IdDiaryItem idItem || idItem.Id != _id)
                {
                    return -1;
                }
                return 0;
            }

            public int IndexOf(UserDate date) => 0;

            public IViewSourceParameters ToParameters() => new SerializableData.ById(_id, AppendBody);
        }

        /// <summary>
        /// Common shape of the view sources: item count, selection, lookup by position and back,
        /// and conversion to serializable parameters.
        /// </summary>
        private interface IViewSource
        {
            int ItemCount { get; }

            int SelectedPosition { get; set; }

            public string AppendBody { get; }

            DiaryEditItemViewModel.IDiaryItem this[int position] { get; }

            int IndexOf(DiaryEditItemViewModel.IDiaryItem item);

            int IndexOf(UserDate date);

            IViewSourceParameters ToParameters();
        }

        /// <summary>
        /// Private link from saved data to its view source; each SerializableData class creates the
        /// source type that matches it.
        /// </summary>
        private interface IViewSourceParameters : ISerializableData
        {
            IViewSource CreateViewSource();
        }

        /// <summary>
        /// The union key stored with the data tells MessagePack which class to create; giving a key
        /// to another class would make earlier saved state load as that class.
        /// </summary>
        [Union(0, typeof(SerializableData.ByDate))]
        [Union(1, typeof(SerializableData.ByFixedDate))]
        [Union(2, typeof(SerializableData.ById))]
        public interface ISerializableData
        {
            string AppendBody { get; }
        }

        public static class SerializableData
        {
            [MessagePackObject]
            public class ByDate : IViewSourceParameters
            {
                /// <summary>
                /// Integer keys fix the position of each value in the serialized array, so changing
                /// them stops state saved earlier from reading back correctly.
                /// </summary>
                [Key(0)]
                public UserDate Date { get; set; }

                [Key(1)]
                public ClientDiarybookId DiarybookId { get; set; }

                [Key(2)]
                public string AppendBody { get; set; }

                /// <summary>
                /// The error-level Obsolete attribute turns any call from code into a compile
                /// error, leaving the serializer as the only user of this constructor.
                /// </summary>
                [Obsolete("シリアライザー専用です。", true)]
                public ByDate() { }

                public ByDate(in UserDate date, in ClientDiarybookId diarybookId, in string? appendBody = null)
                {
                    Date = date;
                    DiarybookId = diarybookId;
                    AppendBody = appendBody;
                }

                IViewSource IViewSourceParameters.CreateViewSource() => new ByDateViewSource(Date, DiarybookId, AppendBody);
            }

            [MessagePackObject]
            public class ByFixedDate : IViewSourceParameters
            {
                [Key(0)]
                public UserDate Date { get; set; }

                [Key(1)]
                public ClientDiarybookId DiarybookId { get; set; }

                [Key(2)]
                public string AppendBody { get; set; }

                [Obsolete("シリアライザー専用です。", true)]
                public ByFixedDate() { }

                public ByFixedDate(in UserDate date, in ClientDiarybookId diarybookId, in string? appendBody = null)
                {
                    Date = date;
                    DiarybookId = diarybookId;
                    AppendBody = appendBody;
                }

                IViewSource IViewSourceParameters.CreateViewSource() => new ByFixedDateViewSource(Date, DiarybookId, AppendBody);
            }

            [MessagePackObject]
            public class ById : IViewSourceParameters
            {
                [Key(0)]
                public ClientDiaryId Id { get; set; }

                [Key(1)]
                public string AppendBody { get; set; }

                [Obsolete("シリアライザー専用です。", true)]
                public ById() { }

                public ById(in ClientDiaryId id, in string? appendBody = null)
                {
                    Id = id;
                    AppendBody = appendBody;
                }

                IViewSource IViewSourceParameters.CreateViewSource() => new ByIdViewSource(Id, AppendBody);
            }
        }
    }
}
