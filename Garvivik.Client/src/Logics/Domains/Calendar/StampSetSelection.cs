/*
 * Handles stamp choice and placement in the calendar: loads recently used stamps, places a stamp
 * on a date and records its use, and stores which stamp set and which page in it were last shown.
 * Recently used stamps are cached in memory until a placement clears the cache. The selected set
 * and per-set pages persist in PreferencesStorage, and SelectableStampSetId names either a real
 * stamp set or the history page, shown when no set is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Serialization;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// Equality and hashing delegate to the nullable Id, so History equals
    /// default(SelectableStampSetId) and works as a dictionary key.
    /// </summary>
    public readonly struct SelectableStampSetId : IEquatable<SelectableStampSetId>
    {
        public static readonly SelectableStampSetId History = new SelectableStampSetId(null);

        /// <summary>
        /// nullの場合は履歴ページを意味します
        /// </summary>
        public Nullable<StampSetId> Id { get; }

        public bool IsHistory => !Id.HasValue;

        private SelectableStampSetId(Nullable<StampSetId> id)
        {
            Id = id;
        }

        public SelectableStampSetId(StampSetId value) : this(new Nullable<StampSetId>(value))
        {
        }

        public override string ToString()
        {
            if (!Id.HasValue) return "History";
            return Id.Value.ToString();
        }

        public bool Equals(SelectableStampSetId other)
        {
            return Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj is SelectableStampSetId id && Equals(id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    public class StampSetSelection
    {
        /// <summary>
        /// Null means not yet loaded; an empty result is cached like any other.
        /// </summary>
        private IReadOnlyList<GarvivikStamp> _recentlyUsedStamps;


        public IReadOnlyList<GarvivikStamp> GetRecentlyUsedStamps()
        {
            if (_recentlyUsedStamps == null)
            {
                // Only stamps from available sets are indexed, keyed by stamp id.
                var availableStampsById = GarvivikApplication
                                          .Current.UserContext.StampSets.GetStampSets()
                                          .Where(x => x.IsAvailable)
                                          .SelectMany(x => x.Stamps.Values)
                                          .ToDistinctedDictionary(x => x.Id);
                using (var repository = DbRepositories.Calendar())
                {
                    // History entries whose stamp is not in an available set become null and are
                    // removed before Take, so up to 30 usable stamps are returned in the
                    // repository's order.
                    _recentlyUsedStamps = repository.GetStampHistories()
                                                    .Select(x => availableStampsById.GetValueOrDefault(x.StampId))
                                                    .WhereNotNull()
                                                    .Take(30)
                                                    .ToArray();
                }
            }
            return _recentlyUsedStamps;
        }

        public StandaloneStamp CreateAndAddStandalone(GarvivikStamp stamp, UserDate originDate, StampPosition position)
        {
            var now = GarvivikApplication.Current.Clock.Now();
            // The standalone stamp and its history row are written in one transaction; tracking
            // and the in-memory calendar update happen only after CompleteTransaction.
            using (var repository = DbRepositories.CalendarWithTransaction())
            {
                var standaloneData = new StandaloneStampData
                {
                    UserId = GarvivikApplication.Current.UserContext.UserId,
                    OriginDate = originDate,
                    StampId = stamp.Id,
                    PositionX = position.X,
                    PositionY = position.Y,
                    PlacedAt = now.ClientDateTime,
                    ClientCreatedAt = now.ClientDateTime,
                    ClientUpdatedAt = now.ClientDateTime,
                    ClientDeletedAt = null
                };
                repository.Insert(standaloneData);

                var stampHistoryData = repository.GetStampHistoryDataOrNull(stamp.Id);
                // The first placement of a stamp creates its history row; later placements only
                // move LastUsedAt and ClientUpdatedAt forward.
                if (stampHistoryData == null)
                {
                    stampHistoryData = new UserStampHistoryData
                    {
                        UserId = GarvivikApplication.Current.UserContext.UserId,
                        StampId = stamp.Id,
                        LastUsedAt = now.UserDateTime,
                        ClientCreatedAt = now.ClientDateTime,
                        ClientUpdatedAt = now.ClientDateTime,
                        ClientDeletedAt = null
                    };
                    repository.Insert(stampHistoryData);
                }
                else
                {
                    stampHistoryData.LastUsedAt = now.UserDateTime;
                    stampHistoryData.ClientUpdatedAt = now.ClientDateTime;
                    repository.Update(stampHistoryData);
                }

                repository.CompleteTransaction();

                GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new Infrastructures.Tracking.StampPlaced(stamp.Id));

                // Adds the new stamp to the in-memory calendar marked urgent; the GetOrNull lookup
                // below reads Calendar.Objects after this scope has closed.
                using (var builder = GarvivikApplication.Current.Calendar.BeginUpdate())
                {
                    builder.MarkAsUrgent();
                    builder.AddOrUpdate(standaloneData.StandaloneStampId, standaloneData);
                }

                // Forces the next GetRecentlyUsedStamps call to reload, so the stamp just placed
                // moves up by its new LastUsedAt.
                InvalidateRecentlyUsedStamps();

                return StandaloneStamp.GetOrNull(
                    standaloneData.StandaloneStampId,
                    GarvivikApplication.Current.Calendar.Objects,
                    true);
            }
        }

        public void UpdateSelectedStampSet(SelectableStampSetId id)
        {
            // History is stored as the absence of the key, which GetSelectedStampSetId reads back
            // as History.
            if (id.IsHistory)
            {
                GarvivikApplication.Current.PreferencesStorage.Remove(PreferencesStorage.Key.SelectedStampSet);
                return;
            }
            // Stored as a raw int; GetSelectedStampSetId rebuilds the StampSetId from it.
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.SelectedStampSet, StampSetId.UnsafeGetValue(id.Id.Value));
        }

        public void UpdateSelectedPageInStampSet(SelectableStampSetId id, int page)
        {
            _pages.UpdateSelectedPageInStampSet(id, page);
        }

        public SelectableStampSetId GetSelectedStampSetId()
        {
            var saved = GarvivikApplication.Current.PreferencesStorage.GetInt32(PreferencesStorage.Key.SelectedStampSet);
            if (!saved.HasValue) return SelectableStampSetId.History;

            var stampSetId = new StampSetId(saved.Value);
            // Example: saved id 5 with set 5 present but unavailable, or missing altogether, makes
            // All true and returns History.
            if (GarvivikApplication.Current.UserContext.StampSets.GetStampSets().All(x => x.Id != stampSetId || !x.IsAvailable))
                return SelectableStampSetId.History;
            return new SelectableStampSetId(stampSetId);
        }

        public int GetSelectedPageInStampSet(SelectableStampSetId id)
        {
            return _pages.GetSelectedPageInStampSet(id);
        }

        private void InvalidateRecentlyUsedStamps()
        {
            _recentlyUsedStamps = null;
        }


        private class StampPageContainer
        {
            /// <summary>
            /// Serialization shape for one dictionary entry; a null StampSetId stands for the
            /// history page.
            /// </summary>
            private struct StampSetPageInfo
            {
                public StampSetId? StampSetId { get; set; }
                public int Page { get; set; }
            }

            /// <summary>
            /// Lazily loaded from preferences by GetSelectedPagesByStampSet and then kept in memory
            /// as the single source.
            /// </summary>
            private Dictionary<SelectableStampSetId, int> _selectedPagesByStampSet;


            public void UpdateSelectedPageInStampSet(SelectableStampSetId id, int page)
            {
                var dictionary = GetSelectedPagesByStampSet();
                dictionary[id] = page;

                // The whole dictionary is reserialized and stored on every update, not only the
                // changed entry.
                var serialized = Serializer.Serialize(dictionary.Select(x => new StampSetPageInfo
                {
                    StampSetId = x.Key.Id,
                    Page = x.Value
                }).ToArray(), false);

                GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.SelectedPagesByStampSet, serialized);
            }

            public int GetSelectedPageInStampSet(SelectableStampSetId id)
            {
                var dictionary = GetSelectedPagesByStampSet();
                // A set never paged through reads as page 0.
                return dictionary.GetValueOrDefault(id, 0);
            }

            private Dictionary<SelectableStampSetId, int> GetSelectedPagesByStampSet()
            {
                if (_selectedPagesByStampSet != null) return _selectedPagesByStampSet;

                var serialized = GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.SelectedPagesByStampSet);
                if (!string.IsNullOrEmpty(serialized))
                {
                    try
                    {
                        var restored = Serializer.Deserialize<StampSetPageInfo[]>(serialized);
                        _selectedPagesByStampSet = restored.ToDistinctedDictionary(
                            x => x.StampSetId.Select(y => new SelectableStampSetId(y)) ?? SelectableStampSetId.History,
                            x => x.Page);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "スタンプのページ復元に失敗しました。");
                        // On a corrupt stored value the dictionary starts empty; the bad string
                        // remains in preferences until the next update overwrites it.
                        _selectedPagesByStampSet = null;
                    }
                }

                return _selectedPagesByStampSet ?? (_selectedPagesByStampSet = new Dictionary<SelectableStampSetId, int>());
            }
        }

        private readonly StampPageContainer _pages = new StampPageContainer();
    }
}
