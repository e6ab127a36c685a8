/*
 * Runs note searches as the user types and feeds the matching rows to the view, with
 * swipe-to-delete. Query text changes are throttled into Update. Update searches on the calling
 * thread and posts results to the UI dispatcher through _rawResult. Result is _rawResult with
 * every id in the pending-delete set filtered out, so a swiped row disappears at once and comes
 * back if unmarked. Committing a deletion removes the notes for good and searches again with the
 * cache cleared. Only the query string is saved as state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Views;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Note;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class NoteSearchViewModel : MessagePackViewModelBase<NoteSearchViewModel.SerializableData>, ISwipeDeletableViewModel<ClientNoteId>
    {
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public string QueryString { get; set; }
        }

        /// <summary>
        /// A 300 ms pause in typing is needed before a search starts, so a burst of keystrokes
        /// gives one search.
        /// </summary>
        private static readonly TimeSpan _queryThrottleWindow = TimeSpan.FromMilliseconds(300);

        public IReadOnlyReactiveProperty<IReadOnlyList<NoteListViewItem>> Result { get; }

        public ReactiveProperty<string> QueryString { get; } = new ReactiveProperty<string>("");

        public IObservable<ViewStates> GlobalIndicatorVisibility => _seaching.Select(x => x.ToViewState());

        private readonly NoteSearch _model = new NoteSearch(new MultibyteStringHelper());

        private readonly ReactiveProperty<ImmutableHashSet<ClientNoteId>> _idsToDelete
            = new ReactiveProperty<ImmutableHashSet<ClientNoteId>>(ImmutableHashSet<ClientNoteId>.Empty);

        private readonly ReactiveProperty<IReadOnlyList<NoteListViewItem>> _rawResult
            = new ReactiveProperty<IReadOnlyList<NoteListViewItem>>(Array.Empty<NoteListViewItem>());

        private readonly ReactiveProperty<bool> _seaching = new ReactiveProperty<bool>();

        public NoteSearchViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            // CombineLatest recomputes the filtered list whenever either the raw results or the
            // pending-delete set changes.
            Result = _rawResult.CombineLatest(_idsToDelete, (rawResult, idsToDelete) => rawResult
                    .Where(x => !idsToDelete.Contains(x.Id))
                    .ToArray())
                .ToSequentialReadOnlyReactiveProperty();

            // Throttle emits after the quiet window, so Update runs off the UI thread and hands
            // its results back through UIDispatcher.
            QueryString
                .Throttle(_queryThrottleWindow)
                .Subscribe(x => Update(x))
                .AddTo(Disposables);
        }

        public Task InitializeAsync(SerializableData data) => PrepareAsync(data);

        protected override SerializableData GetSerializableData() => new SerializableData
        {
            QueryString = QueryString.Value
        };

        /// <summary>
        /// Restoring or preparing always clears the search cache, unlike throttled typing, which
        /// may reuse it.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data)
            => ProfilerHelper.Run(() => Update(data.QueryString, invalidateCache: true), ProfilerSession);

        private void Update(string queryString, bool invalidateCache = false)
        {
            QueryString.Value = queryString;

            if (string.IsNullOrWhiteSpace(queryString))
            {
                _seaching.Value = false;
                // An empty or whitespace query skips the model. Forcing the notification matters
                // because Array.Empty returns the same instance each time, so a plain set could be
                // ignored.
                UIDispatcher.DispatchAndForget(() => _rawResult.SetValueAndForceNotify(Array.Empty<NoteListViewItem>()));
                return;
            }

            _seaching.Value = true;
            var rawResult = _model.GetNotesByQuery(queryString, invalidateCache);
            var result = NoteListViewItem.CreateItems(rawResult);

            // 検索中に次の検索が走った場合は結果を通知しない
            if (QueryString.Value == queryString)
            {
                // When a newer query has replaced this one, _seaching is left true and the newer
                // Update clears it.
                _seaching.Value = false;
                UIDispatcher.DispatchAndForget(() => _rawResult.SetValueAndForceNotify(result));
            }
        }

        public bool IsSearchRestricted()
        {
            return !GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(Shared.PlanFeature.SearchRange);
        }

        /// <summary>
        /// Duplicates collapse in the set: marking [A, B] on {A} gives {A, B}.
        /// </summary>
        public void MarkAsDeleted(IEnumerable<ClientNoteId> ids)
        {
            var currentIdsToDelete = _idsToDelete.Value;
            _idsToDelete.Value = currentIdsToDelete.Concat(ids).ToImmutableHashSet();
        }

        public void UnmarkAsDeleted(IEnumerable<ClientNoteId> ids)
        {
            var currentIdsToDelete = _idsToDelete.Value;
            // Ids that were never marked are ignored by Except.
            _idsToDelete.Value = currentIdsToDelete.Except(ids);
        }

        /// <summary>
        /// Only ids that are both marked and passed in are deleted: with {A, B} marked and [B, C]
        /// given, only B goes and {A} stays marked.
        /// </summary>
        public async Task CommitDeletionAsync(IEnumerable<ClientNoteId> ids) => await Task.Run(() =>
        {
            var currentIdsToDelete = _idsToDelete.Value;
            var idsToDelete = currentIdsToDelete.Intersect(ids);

            foreach (var id in idsToDelete)
            {
                _model.Delete(id);
            }

            // Reads the set again instead of using the earlier snapshot, so ids marked while the
            // deletes ran are kept.
            _idsToDelete.Value = _idsToDelete.Value.Except(idsToDelete);

            // Searching again with the cache cleared keeps deleted notes from coming back in the
            // raw results.
            Update(QueryString.Value, invalidateCache: true);
        });

        public Task DeleteAttachmentFileAsync(ClientNoteId noteId, ClientAttachmentFileId attachmentFileId) => Task.Run(async () =>
        {
            _model.DeleteAttachmentFile(noteId, attachmentFileId);
            await ReloadAsync();
        });
    }
}
