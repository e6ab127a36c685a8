/*
 * Stores ScheduleFamilyId as an array of the 64-bit ID value and the family type. The repeat order
 * is added as a third element only when it differs from default. Deserialize accepts either length
 * and restores default when the third element is absent, so a round trip keeps the value.
 */
using System.Diagnostics.CodeAnalysis;
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class ScheduleFamilyIdFormatter : IMessagePackFormatter<ScheduleFamilyId>
    {
        public void Serialize(ref MessagePackWriter writer, ScheduleFamilyId value, MessagePackSerializerOptions options)
        {
            // With a default repeat order the output is [id, type]; otherwise it is [id, type, raw
            // repeat order].
            var hasRepeatOrder = value.RepeatOrder != default(RepeatOrder);
            writer.WriteArrayHeader(hasRepeatOrder ? 3 : 2);
            writer.Write(AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(value.Value));
            writer.Write((int)value.Type);
            if (hasRepeatOrder)
                writer.Write(RepeatOrder.GetRawValue(value.RepeatOrder));
        }

        public ScheduleFamilyId Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            var count = reader.ReadArrayHeader();
            // Only 2 or 3 elements are valid; any other count stops before any field is read.
            if (count is not (2 or 3))
                throw new System.Runtime.Serialization.SerializationException($"要素数が 2 または 3 ではなく {count} だったため、{nameof(ScheduleFamilyId)} をデシリアライズ出来ませんでした。");

            var scheduleFamilyId = reader.ReadInt64();
            var scheduleFamilyType = reader.ReadInt32();
            var repeatOrder = count == 3
                ? new RepeatOrder(reader.ReadInt32())
                : default;

            return new ScheduleFamilyId(
                new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(scheduleFamilyId),
                (ScheduleFamilyType)scheduleFamilyType,
                repeatOrder
            );
        }

        public static readonly ScheduleFamilyIdFormatter Instance = new ScheduleFamilyIdFormatter();
    }
}
