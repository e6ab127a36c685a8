/*
 * Two value-type keys that each wrap one of three id kinds together with a family type tag and a
 * repeat order. The typed constructors set the tag from the id kind they receive. Only the routine
 * constructor takes a repeat order; the other two use the default. Equality and hashing use all
 * three parts. Ordering sorts by type first, then by the raw wrapped id, then by repeat order,
 * which keeps each family type contiguous when sorted.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client
{
    public readonly struct ScheduleFamilyId : IEquatable<ScheduleFamilyId>, IComparable<ScheduleFamilyId>
    {
        /// <summary>
        /// Value does not say which kind it holds; Type does. The general constructor takes both
        /// separately, so the caller is responsible for keeping them in agreement.
        /// </summary>
        public AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> Value { get; }

        public ScheduleFamilyType Type { get; }

        public RepeatOrder RepeatOrder { get; }

        public ScheduleFamilyId(AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> value,
                                ScheduleFamilyType type,
                                RepeatOrder repeatOrder)
        {
            Value = value;
            Type = type;
            RepeatOrder = repeatOrder;
        }

        /// <summary>
        /// A normal schedule family gets the default repeat order, so two keys built from the same
        /// schedule id are equal.
        /// </summary>
        public ScheduleFamilyId(ClientScheduleId id)
            : this(new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(id),
                   ScheduleFamilyType.Normal, default(RepeatOrder))
        {
        }

        /// <summary>
        /// One routine id yields a distinct key for each repeat order, so its occurrences can be
        /// told apart.
        /// </summary>
        public ScheduleFamilyId(ClientRoutineId id, RepeatOrder repeatOrder)
            : this(new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(id),
                   ScheduleFamilyType.Routine, repeatOrder)
        {
        }

        /// <summary>
        /// Anomaly routines use the default repeat order, like normal schedules.
        /// </summary>
        public ScheduleFamilyId(ClientAnomalyRoutineId id)
            : this(new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(id),
                   ScheduleFamilyType.Anomaly, default(RepeatOrder))
        {
        }

        public static bool operator ==(ScheduleFamilyId left, ScheduleFamilyId right) => left.Equals(right);

        public static bool operator !=(ScheduleFamilyId left, ScheduleFamilyId right) => !(left == right);

        public bool Equals(ScheduleFamilyId other)
        {
            // Equal values with different Type or RepeatOrder are different keys.
            return Value.Equals(other.Value) && Type == other.Type && RepeatOrder == other.RepeatOrder;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            return obj is ScheduleFamilyId id && Equals(id);
        }

        public override int GetHashCode()
        {
            // The hash mixes the same three fields that Equals compares, so equal keys hash alike.
            return (((Value.GetHashCode() * 397) ^ (int) Type) * 397) ^ RepeatOrder.GetHashCode();
        }

        public int CompareTo(ScheduleFamilyId other)
        {
            // Type is compared by its underlying enum order before anything else.
            var typeCompared = Type.CompareTo(other.Type);
            if (typeCompared != 0)
                return typeCompared;
            // UnsafeGetValue compares the wrapped ids as raw values whatever their kind. The ids
            // are only reached when Type is already equal, so both sides are then expected to hold
            // the same kind.
            var valueCompared = AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(Value)
                                                                                                        .CompareTo(
                                                                                                             AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>
                                                                                                                .UnsafeGetValue(
                                                                                                                      other.Value));
            if (valueCompared != 0)
                return valueCompared;
            // The repeat order breaks ties between keys of the same type and id, as for
            // occurrences of one routine.
            return RepeatOrder.CompareTo(other.RepeatOrder);
        }
    }

    /// <summary>
    /// The task counterpart of ScheduleFamilyId: task ids take the place of schedule ids, and the
    /// constructors, equality, hashing and ordering follow the same rules.
    /// </summary>
    public readonly struct TaskFamilyId : IEquatable<TaskFamilyId>, IComparable<TaskFamilyId>
    {
        public AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> Value { get; }

        public TaskFamilyType Type { get; }

        public RepeatOrder RepeatOrder { get; }

        public TaskFamilyId(AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> value,
                            TaskFamilyType type,
                            RepeatOrder repeatOrder)
        {
            Value = value;
            Type = type;
            RepeatOrder = repeatOrder;
        }

        public TaskFamilyId(ClientTaskId id)
            : this(new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(id),
                   TaskFamilyType.Normal, default(RepeatOrder))
        {
        }

        /// <summary>
        /// Each repeat order of one routine gives a separate task key.
        /// </summary>
        public TaskFamilyId(ClientRoutineId id, RepeatOrder repeatOrder)
            : this(new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(id),
                   TaskFamilyType.Routine, repeatOrder)
        {
        }

        public TaskFamilyId(ClientAnomalyRoutineId id)
            : this(new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(id),
                   TaskFamilyType.Anomaly, default(RepeatOrder))
        {
        }

        public static bool operator ==(TaskFamilyId left, TaskFamilyId right) => left.Equals(right);

        public static bool operator !=(TaskFamilyId left, TaskFamilyId right) => !(left == right);

        public bool Equals(TaskFamilyId other)
        {
            return Value.Equals(other.Value) && Type == other.Type && RepeatOrder == other.RepeatOrder;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            return obj is TaskFamilyId id && Equals(id);
        }

        public override int GetHashCode()
        {
            return (((Value.GetHashCode() * 397) ^ (int) Type) * 397) ^ RepeatOrder.GetHashCode();
        }

        public int CompareTo(TaskFamilyId other)
        {
            // Ordering is by type, then raw id, then repeat order, as for schedules.
            var typeCompared = Type.CompareTo(other.Type);
            if (typeCompared != 0)
                return typeCompared;
            var valueCompared = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(Value)
                                                                                                    .CompareTo(
                                                                                                         AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>
                                                                                                             .UnsafeGetValue
                                                                                                                (other
                                                                                                                   .Value));
            if (valueCompared != 0)
                return valueCompared;
            return RepeatOrder.CompareTo(other.RepeatOrder);
        }
    }
}
