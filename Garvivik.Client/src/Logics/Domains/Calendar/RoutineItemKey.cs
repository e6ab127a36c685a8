/*
 * Value-type identity for routine calendar items, used to tell occurrences apart by kind, id and
 * repeat order.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public readonly struct RoutineItemKey : IEquatable<RoutineItemKey>
    {
        public RoutineItemKeyType Type { get; }
        public AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> Id { get; }
        public RepeatOrder RepeatOrder { get; }

        private RoutineItemKey(RoutineItemKeyType type, AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> id, RepeatOrder repeatOrder)
        {
            Type = type;
            Id = id;
            RepeatOrder = repeatOrder;
        }

        public RoutineItemKey(NormalRoutineItemBase normalRoutineItem) : this(
            RoutineItemKeyType.Normal,
            new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(normalRoutineItem.RoutineId),
            normalRoutineItem.RepeatOrder)
        {
        }

        /// <summary>
        /// Anomaly keys always carry the default RepeatOrder, so two anomaly items with the same
        /// anomaly id produce equal keys.
        /// </summary>
        public RoutineItemKey(AnomalyRoutineItemBase anomalyRoutineItem) : this(
            RoutineItemKeyType.Anomaly,
            new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineItem.AnomalyRoutineId),
            default)
        {
        }

        /// <summary>
        /// Type is compared first, so a normal key and an anomaly key are never equal, even when
        /// their ids hold equal values.
        /// </summary>
        public bool Equals(RoutineItemKey other)
            => Type == other.Type &&
               Id.Equals(other.Id) &&
               RepeatOrder == other.RepeatOrder;

        public override bool Equals(object obj)
        {
            if (obj == null)
            { return false; }
            return obj is RoutineItemKey key && Equals(key);
        }

        /// <summary>
        /// Mixes all three fields that Equals compares, using the multiplier 397, so equal keys
        /// give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return ((int)Type * 397 ^ Id.GetHashCode()) * 397 ^ RepeatOrder.GetHashCode();
        }
    }
}
