/*
 * Searches diaries as the user types and publishes the results as month-grouped view items. Query
 * changes are throttled before Update runs the search, and results reach the UI through the
 * dispatcher. The query is the only state saved for restore; PrepareCoreAsync runs it again with
 * the cache invalidated. _seaching drives the global busy indicator while a search runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Views;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics.Procedures.Diary;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using MessagePack;

#nullable enable

namespace Garvivik.Client.Droid.ViewModels
{
    public class DiarySearchViewModel: MessagePackViewModelBase<DiarySearchViewModel.SerializableData>
    {
        public ReactiveProperty<string> QueryString { get; } = new ReactiveProperty<string>("");

        public IReadOnlyReactiveProperty<IReadOnlyList<DiaryListViewItem>> Result => _result;

        /// <summary>
        /// Maps the searching flag to a view visibility, so the indicator shows only while a search
        /// runs.
        /// </summary>
        public IObservable<ViewStates> GlobalIndicatorVisibility => _seaching.Select(x => x.ToViewState());

        /// <summary>
        /// Only a query that stays unchanged for 300 ms starts a search, so fast typing runs one
        /// search at the end rather than one per key.
        /// </summary>
        private static readonly TimeSpan _queryThrottleWindow = TimeSpan.FromMilliseconds(300);

        private readonly DiarySearch _model = new DiarySearch();
        private readonly ReactiveProperty<IReadOnlyList<DiaryListViewItem>> _result = new ReactiveProperty<IReadOnlyList<DiaryListViewItem>>(Array.Empty<DiaryListViewItem>());
        private readonly ReactiveProperty<bool> _seaching = new ReactiveProperty<bool>();

        public DiarySearchViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            // The subscription is added to Disposables so that it ends with the view model.
            QueryString.Throttle(_queryThrottleWindow).Subscribe(x => Update(x)).AddTo(Disposables);
        }

        public Task InitializeAsync(SerializableData data) => PrepareAsync(data);

        protected override SerializableData GetSerializableData()
        {
            var data = new SerializableData
            {
                QueryString = QueryString.Value
            };

            return data;
        }

        /// <summary>
        /// Restores the saved query and searches again with the cache invalidated, so restored
        /// results are not stale.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data) => ProfilerHelper.Run(() => Update(data.QueryString, invalidateCache: true), ProfilerSession);

        /// <summary>
        /// Writes the query back into QueryString, so a restored query appears in the input too.
        /// </summary>
        private void Update(string queryString, bool invalidateCache = false)
        {
            QueryString.Value = queryString;

            // Blank or whitespace-only queries run no search and clear the results.
            if (string.IsNullOrWhiteSpace(queryString))
            {
                _seaching.Value = false;
                // SetValueAndForceNotify notifies observers even when the list is already empty.
                UIDispatcher.DispatchAndForget(() => _result.SetValueAndForceNotify(Array.Empty<DiaryListViewItem>()), forceDispatch: false);
                return;
            }

            _seaching.Value = true;
            var searchResult = _model.GetDiariesByQuery(queryString, invalidateCache);
            var items = DiaryListViewItem.CreateItems(searchResult);

            // A query typed during the search changes QueryString, so these results are stale and
            // are dropped; the newer query updates the results and clears the flag.
            if (QueryString.Value == queryString)
            {
                _seaching.Value = false;
                UIDispatcher.DispatchAndForget(() => _result.SetValueAndForceNotify(items), forceDispatch: false);
            }
        }

        public bool IsSearchRestricted() => !GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.SearchRange);

        /// <summary>
        /// Keeps only diary entries and skips month headers, in list order.
        /// </summary>
        public IReadOnlyList<ClientDiaryId> GetResultIds() => Result.Value.OfType<DiaryListViewItem.Diary>().Select(x => x.Id).ToArray();

        /// <summary>
        /// Deletes, then reloads, so the search results show the changed attachments.
        /// </summary>
        public Task DeleteAttachmentFileAsync(ClientDiaryId diaryId, ClientAttachmentFileId attachmentFileId) => Task.Run(async() =>
        {
            _model.DeleteAttachmentFile(diaryId, attachmentFileId);
            await ReloadAsync();
        });

        [MessagePackObject]
        public class SerializableData
        {
            /// <summary>
            /// Key 0 fixes the MessagePack position of the field; renaming the property does not
            /// break saved data, but changing the key does.
            /// </summary>
            [Key(0)]
            public string QueryString { get; set; }
        }
    }
}

#nullable disable
