/*
 * Identifies one placed stamp by its source kind, the id of that source and, for normal routine
 * occurrences, a repeat order. Each constructor sets the kind from the id type, so the kind and
 * the id always match. Keys sort by kind, then raw id value, then repeat order, and the equality
 * operators are defined through that ordering.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// スタンプの重なり関係を扱う上で必要な情報一式を保持する値オブジェクトです。
    /// 各スタンプの ID とスタンプのデータソースの種類、および通常ルーティン予定項目スタンプの場合は <see cref="RepeatOrder"/> をもちます。
    /// この値をスタンプの削除などの処理の単位として扱います。
    /// </summary>
    public readonly struct StampIdKey : IComparable<StampIdKey>
    {
        public StampType Type { get; }

        /// <summary>
        /// A union over the four id types; the member it holds matches Type.
        /// </summary>
        public AnyOfObjectId<ClientStandaloneStampId, ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> Id { get; }

        public RepeatOrder RepeatOrder { get; }


        public StampIdKey(ClientStandaloneStampId id)
        {
            Type = StampType.Standalone;
            Id = new AnyOfObjectId<ClientStandaloneStampId, ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(id);
            // Every kind except normal routine items leaves the repeat order at its default.
            RepeatOrder = default;
        }

        public StampIdKey(ClientScheduleId id)
        {
            Type = StampType.Schedule;
            Id = new AnyOfObjectId<ClientStandaloneStampId, ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(id);
            RepeatOrder = default;
        }

        public StampIdKey(ClientRoutineId id, RepeatOrder repeatOrder)
        {
            Type = StampType.NormalRoutineItem;
            Id = new AnyOfObjectId<ClientStandaloneStampId, ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(id);
            RepeatOrder = repeatOrder;
        }

        public StampIdKey(ClientAnomalyRoutineId id)
        {
            Type = StampType.AnomalyRoutineItem;
            Id = new AnyOfObjectId<ClientStandaloneStampId, ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(id);
            RepeatOrder = default;
        }


        public int CompareTo(StampIdKey other)
        {
            // Kind is compared first, so stamps of different kinds sort by kind whatever their ids
            // are.
            if (Type != other.Type)
            {
                // typeでソートすると、同じ表示位置かつ同じ順番のスタンプの領域外タップ判定が一定になるので、タップ対象がない位置をタップしたときの動きが安定
                return Type.CompareTo(other.Type);
            }

            // Raw id values are compared through the union; this only runs when both keys share a
            // kind, so both hold the same id type.
            var idCompareResult = AnyOfObjectId<ClientStandaloneStampId, ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(Id)
                .CompareTo(AnyOfObjectId<ClientStandaloneStampId, ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(other.Id));
            if (idCompareResult != 0)
            {
                return idCompareResult;
            }

            // repeatOrderはintに丸め込める整理番号とは連続しないので不正な値にはなりません。
            return RepeatOrder.CompareTo(other.RepeatOrder);
        }


        /// <see cref="StampId.Equals"/>
        public bool Equals(StampIdKey other)
        {
            // Equal only when the kind, the id and the repeat order all match.
            return Type == other.Type && Id.Equals(other.Id) && RepeatOrder == other.RepeatOrder;
        }

        /// <see cref="StampId.Equals"/>
        public override bool Equals(object? obj)
        {
            if (obj is null)
            {
                return false;
            }

            return obj is StampIdKey key && Equals(key);
        }

        public override int GetHashCode()
        {
            // Mixes the three fields by multiplying by 397 and XOR-ing, so keys that are equal
            // under Equals get the same hash.
            return (((int)Type * 397) ^ Id.GetHashCode()) * 397 ^ RepeatOrder.GetHashCode();
        }

        #region comparison
        /// <summary>
        /// == and != go through CompareTo rather than Equals.
        /// </summary>
        public static bool operator ==(StampIdKey id1, StampIdKey id2) => id1.CompareTo(id2) == 0;
        public static bool operator !=(StampIdKey id1, StampIdKey id2) => id1.CompareTo(id2) != 0;
        #endregion
    }
}
