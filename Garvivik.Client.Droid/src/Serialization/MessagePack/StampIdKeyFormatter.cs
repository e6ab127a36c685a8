/*
 * Stores StampIdKey as [type, id] or [type, id, repeat order], with the type first so that
 * Deserialize knows which ID struct to build. The repeat order is written only when it is not
 * default.
 */
using System;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class StampIdKeyFormatter : IMessagePackFormatter<StampIdKey>
    {
        public void Serialize(ref MessagePackWriter writer, StampIdKey value, MessagePackSerializerOptions options)
        {
            var hasRepeatOrder = value.RepeatOrder != default(RepeatOrder);
            writer.WriteArrayHeader(hasRepeatOrder ? 3 : 2);
            writer.Write((int)value.Type);
            writer.Write(AnyOfObjectId<ClientStandaloneStampId, ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(value.Id));
            if (hasRepeatOrder)
                writer.Write(RepeatOrder.GetRawValue(value.RepeatOrder));
        }

        public StampIdKey Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            var count = reader.ReadArrayHeader();
            if (count is not (2 or 3))
                throw new System.Runtime.Serialization.SerializationException($"要素数が 2 または 3 ではなく {count} だったため、{nameof(StampIdKey)} をデシリアライズ出来ませんでした。");

            // The order here is type then ID, the reverse of ScheduleFamilyIdFormatter; these
            // positions must match Serialize.
            var type = reader.ReadInt32();
            var id = reader.ReadInt64();
            var repeatOrder = count == 3
                ? new RepeatOrder(reader.ReadInt32())
                : default;

            // The stamp type picks the constructor, and only NormalRoutineItem passes the repeat
            // order on. A third element read for any other type is consumed but not used, and an
            // unknown type number throws ArgumentOutOfRangeException.
            return (StampType)type switch
            {
                StampType.Standalone => new StampIdKey(new ClientStandaloneStampId(id)),
                StampType.Schedule => new StampIdKey(new ClientScheduleId(id)),
                StampType.NormalRoutineItem => new StampIdKey(new ClientRoutineId(id), repeatOrder),
                StampType.AnomalyRoutineItem => new StampIdKey(new ClientAnomalyRoutineId(id)),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public static readonly StampIdKeyFormatter Instance = new StampIdKeyFormatter();
    }
}
