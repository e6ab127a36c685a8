/*
 * Represents a stamp placed on its own, backed only by a standalone stamp row and not by a
 * schedule or routine. Deleting and moving each write the row in a transaction, commit it, then
 * use an urgent calendar update to drop or refresh that stamp. Static loaders read rows by id or
 * by date range and wrap each one. When caching is on, they reuse an instance already held in the
 * calendar object pool under the same key.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Serialization;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class StandaloneStamp : Stamp
    {
        /// <summary>
        /// The row is never changed in place; Move edits a shallow copy.
        /// </summary>
        [NotNull] private readonly StandaloneStampData _stampData;


        public ClientStandaloneStampId Id => _stampData.StandaloneStampId;


        public override UserDate OriginDate => _stampData.OriginDate;

        public override StampId StampId => _stampData.StampId;

        /// <summary>
        /// Taken from the row at construction.
        /// </summary>
        public override StampPosition Position { get; }

        public override JstClientDateTime PlacedAt => _stampData.PlacedAt;

        public override bool RequireDeleteConfirmation => false;

        /// <summary>
        /// No routine scope applies, so neither deleting nor moving offers a choice.
        /// </summary>
        public override RoutineApplicableScopeOptions DeleteOptions => RoutineApplicableScopeOptions.NoSelection;


        public StandaloneStamp([NotNull] StandaloneStampData stampData)
        {
            _stampData = stampData;
            Position = new StampPosition(stampData.PositionX, stampData.PositionY);
        }


        public override StampIdKey GetId()
        {
            return new StampIdKey(Id);
        }


        public override void Delete(RoutineApplicableScope scope)
        {
            // scopeは予定に対して見ない

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            // The delete uses the current time as its timestamp and is committed before the
            // calendar removes the stamp.
            using (var repository = DbRepositories.CalendarStandaloneStampWithTransaction())
            {
                repository.DeleteStamp(Id, now);
                repository.CompleteTransaction();
            }

            using (var updater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                updater.MarkAsUrgent();
                // Removal uses this stamp's key, the same key the pool lookups below use.
                updater.Remove(GetId());
            }
        }

        public override RoutineApplicableScopeOptions GetMoveOptions(UserDate targetDate)
        {
            return RoutineApplicableScopeOptions.NoSelection;
        }

        /// <exception cref="GarvivikDataNotFoundException">
        /// 保存情報が見当たらない.
        /// </exception>
        /// <exception cref="GarvivikLogicException">
        /// 編集不可能なルーティンである.
        /// 変更場所の指定が間違っている.
        /// なにもデータが存在しない.
        /// 保存情報が見当たらない.
        /// </exception>
        public override void Move(UserDate targetDate, StampPosition position, RoutineApplicableScope scope)
        {
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            // Unlike routine stamps, a move resets PlacedAt to now and changes OriginDate itself,
            // because the date is stored on this row.
            var cloned = _stampData.ShallowClone();
            using (var repository = DbRepositories.CalendarStandaloneStampWithTransaction())
            {
                cloned.OriginDate = targetDate;
                cloned.PositionX = position.X;
                cloned.PositionY = position.Y;
                cloned.PlacedAt = now;
                cloned.ClientUpdatedAt = now;

                repository.Update(cloned);

                repository.CompleteTransaction();
            }

            using (var updater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                updater.MarkAsUrgent();
                // Hands the updated copy to the calendar together with its id; this instance keeps
                // the old values.
                updater.AddOrUpdate(cloned.StandaloneStampId, cloned);
            }
        }


        [CanBeNull]
        internal static StandaloneStamp? GetOrNull(ClientStandaloneStampId id, CalendarObjectPool pool, bool useCache = true)
        {
            // With caching on, an instance already in the pool is returned without touching the
            // database.
            if (useCache && pool.Get(new StampIdKey(id)) is StandaloneStamp c)
            {
                return c;
            }

            StandaloneStampData? source;
            using (var repo = DbRepositories.CalendarStandaloneStamp())
            {
                source = repo.GetStandaloneStampOrNull(id);
            }

            if (source == null)
            {
                return null;
            }

            // The row is wrapped through GetMany with a predicate that accepts everything, so the
            // pool is checked again before a new instance is made.
            var stamps = GetMany(new[] { source }, useCache, _ => true, pool);
            if (stamps.IsEmpty())
            {
                return null;
            }

            return stamps[0];
        }

        /// <summary>
        /// Loads every row the repository returns for the range between from and to, and wraps them
        /// in row order.
        /// </summary>
        [NotNull]
        internal static IReadOnlyList<StandaloneStamp> GetMany(UserDate from, UserDate to, CalendarObjectPool pool, bool useCache = true, [CanBeNull] IProfilerSession? profilerSession = null)
        {
            IReadOnlyList<StandaloneStampData> sources;
            using (var repo = DbRepositories.CalendarStandaloneStamp())
            {
                repo.RegisterParentProfilerSession(profilerSession);
                sources = repo.GetStandaloneStamps(from, to);
            }

            return GetMany(sources, useCache, _ => true, pool);
        }


        [NotNull]
        private static IReadOnlyList<StandaloneStamp> GetMany([NotNull] IReadOnlyList<StandaloneStampData> sources, bool useCache, [NotNull, InstantHandle] Func<StandaloneStamp, bool> predicate, [NotNull] CalendarObjectPool pool)
        {
            var list = new List<StandaloneStamp>();
            foreach (var c in sources)
            {
                var id = c.StandaloneStampId;
                var key = new StampIdKey(id);
                // A pooled object under the same key is reused only when it is a StandaloneStamp.
                // Otherwise, or when caching is off, a new instance is built from the row, and
                // that instance is not added to the pool here.
                if (useCache && pool.Get(key) is StandaloneStamp cachedStamp)
                {
                    if (predicate(cachedStamp))
                    {
                        list.Add(cachedStamp);
                    }
                }
                else
                {
                    var stamp = new StandaloneStamp(c);
                    if (predicate(stamp))
                    {
                        list.Add(stamp);
                    }
                }
            }

            return list;
        }
    }
}
