/*
 * Tracks which notification feed categories have content the user has not yet seen. The
 * constructor first restores the saved visited marks and then subscribes to the master feeds by
 * category. Each pushed dictionary replaces the current feeds and drops any visited mark older
 * than its feed's timestamp. It then saves the marks to preferences and publishes the categories
 * that have a feed but no mark. MarkVisited records a feed's timestamp and removes that category
 * from the published set, and all state changes happen under one lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Responses;

namespace Garvivik.Client
{
    public class UpdateNotification : IDisposable
    {
        private readonly IDisposable _disposable;

        /// <summary>
        /// Latest feed per category. It starts empty, so MarkVisited does nothing until the first
        /// push arrives.
        /// </summary>
        [NotNull] private IReadOnlyDictionary<MasterNotificationFeedCategory, MasterNotificationFeedMasterResponse>
            _allUpdates =
                new Dictionary<MasterNotificationFeedCategory, MasterNotificationFeedMasterResponse>();

        /// <summary>
        /// Category to the timestamp of the feed that was current when it was visited; a category
        /// with an entry counts as seen.
        /// </summary>
        [NotNull] private readonly Dictionary<MasterNotificationFeedCategory, JstServerDateTime> _visitedUpdates;

        [NotNull]
        private readonly ReactiveProperty<ImmutableHashSet<MasterNotificationFeedCategory>>
            _updates = new ReactiveProperty<ImmutableHashSet<MasterNotificationFeedCategory>>();

        public IReadOnlyReactiveProperty<ImmutableHashSet<MasterNotificationFeedCategory>> Updates => _updates;

        /// <summary>
        /// Guards both dictionaries and the publishing of Updates, so a push and a MarkVisited call
        /// cannot interleave.
        /// </summary>
        [NotNull] private readonly object _gate = new object();

        public UpdateNotification()
        {
            lock (_gate)
            {
                _visitedUpdates = RestoreVisitedUpdates();
            }

            // _visitedUpdates is already assigned at this point, which Update relies on; the
            // stored subscription is what Dispose ends.
            _disposable = GarvivikApplication.Current.Repositories.Master.MasterNotificationFeedsByCategory.Subscribe(
                xs => { Update(xs); }
            );
        }

        private void Update(
            IReadOnlyDictionary<MasterNotificationFeedCategory, MasterNotificationFeedMasterResponse> newValue)
        {
            lock (_gate)
            {
                _allUpdates = newValue;

                // For example, a mark at T1 with a new feed at T2 > T1 is dropped, so the category
                // counts as unseen again. Marks for categories missing from the new feed are kept.
                // ToArray collects the keys first, because removing entries while enumerating the
                // dictionary would throw.
                foreach (var category in _visitedUpdates
                    .Where(x =>
                        _allUpdates.TryGetValue(x.Key, out var value) && x.Value < value.Timestamp
                    )
                    .Select(x => x.Key)
                    .ToArray()
                )
                {
                    _visitedUpdates.Remove(category);
                }

                UpdatePreference();

                _updates.Value = _allUpdates.Keys.Except(_visitedUpdates.Keys).ToImmutableHashSet();
            }
        }

        /// <summary>
        /// Re-emits the current set to subscribers without taking the lock or recomputing it.
        /// </summary>
        public void ForceNotify()
        {
            _updates.SetValueAndForceNotify(_updates.Value);
        }

        public void MarkVisited(MasterNotificationFeedCategory category)
        {
            lock (_gate)
            {
                // A category with no current feed is ignored and gets no mark.
                if (_allUpdates.TryGetValue(category, out var message))
                {
                    _visitedUpdates[category] = message.Timestamp;

                    UpdatePreference();

                    // Removes only this category from the published set instead of recomputing it
                    // from both dictionaries.
                    _updates.Value = _updates.Value.Except(new[] {category});
                }
            }
        }

        private void UpdatePreference()
        {
            // Sorting by key makes the same marks always give the same string, for example
            // "A=t1;B=t2".
            var data = _visitedUpdates.OrderBy(x => x.Key).Select(x => $"{x.Key}={x.Value.Serialize<string>()}").JoinString(";");
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.VisitedMasterUpdates, data);
        }

        [NotNull]
        private static Dictionary<MasterNotificationFeedCategory, JstServerDateTime> RestoreVisitedUpdates()
        {
            var data = GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key
                .VisitedMasterUpdates);
            if (string.IsNullOrEmpty(data))
            {
                return new Dictionary<MasterNotificationFeedCategory, JstServerDateTime>();
            }

            try
            {
                // Each entry is split only at its first '=', so an '=' inside the timestamp
                // survives. Entries with an unparseable category are skipped. An entry with no '='
                // or a duplicate category throws, and the catch handles it.
                return data.Split(';')
                    .Select(x => x.Split(new[] {'='}, 2))
                    .Select(xs =>
                    {
                        if (!Enum.TryParse(xs[0], out MasterNotificationFeedCategory category))
                        {
                            return (false, default(MasterNotificationFeedCategory), default(JstServerDateTime));
                        }

                        return (true, category, JstServerDateTime.Deserialize(xs[1]));
                    })
                    .Where(x => x.Item1)
                    .ToDictionary(x => x.Item2, x => x.Item3);
            }
            catch (Exception e)
            {
                // Any parse failure discards every saved mark and starts with none.
                Logger.Warn($"デシリアライズに失敗したので空の状態で開始します: {e}");
                return new Dictionary<MasterNotificationFeedCategory, JstServerDateTime>();
            }
        }

        public void Dispose()
        {
            _disposable.Dispose();
        }
    }
}
