/*
 * Stores RoutineParameters as a fixed six-element array in the order IsEnabled, Interval,
 * RepeatType, RepeatParameter1, RepeatParameter2, RepeatEndsOn. Optional fields are written as nil
 * when absent, and Deserialize reads the same positions back, so the two methods must change
 * together.
 */
using Garvivik.Client.Logics;
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class RoutineParametersFormatter : IMessagePackFormatter<RoutineParameters>
    {
        public void Serialize(ref MessagePackWriter writer, RoutineParameters value, MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(6);
            writer.Write(value.IsEnabled);
            writer.Write(value.Interval);
            // The enum is stored as its integer value, so renumbering RepeatType members changes
            // what existing data decodes to.
            writer.Write((int)value.RepeatType);
            // Nil keeps the slot, so the array stays six elements long. For example, enabled with
            // interval 2, no parameters and no end date gives [true, 2, type, nil, nil, nil].
            if (value.RepeatParameter1.HasValue)
                writer.Write(value.RepeatParameter1.Value);
            else
                writer.WriteNil();
            if (value.RepeatParameter2.HasValue)
                writer.Write(value.RepeatParameter2.Value);
            else
                writer.WriteNil();
            // The end date uses the same unsigned form as UserDateFormatter.
            if (value.RepeatEndsOn.HasValue)
                writer.Write(value.RepeatEndsOn.Value.SerializeToUint());
            else
                writer.WriteNil();
        }

        public RoutineParameters Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            var count = reader.ReadArrayHeader();
            if (count != 6)
                throw new System.Runtime.Serialization.SerializationException($"要素数が 6 ではなく {count} だったため、{nameof(RoutineParameters)} をデシリアライズ出来ませんでした。");

            var isEnabled = reader.ReadBoolean();
            var interval = reader.ReadInt32();
            var repeatType = reader.ReadInt32();
            // TryReadNil consumes a nil and returns true; otherwise it leaves the reader on the
            // integer that follows.
            var repeatParameter1 = reader.TryReadNil() ? (int?)null : reader.ReadInt32();
            var repeatParameter2 = reader.TryReadNil() ? (int?)null : reader.ReadInt32();
            var repeatEndsOn = reader.TryReadNil() ? (UserDate?)null : UserDate.Deserialize(reader.ReadUInt32());

            return new RoutineParameters
            {
                IsEnabled = isEnabled,
                Interval = interval,
                RepeatType = (RepeatType)repeatType,
                RepeatParameter1 = repeatParameter1,
                RepeatParameter2 = repeatParameter2,
                RepeatEndsOn = repeatEndsOn
            };
        }

        public static readonly RoutineParametersFormatter Instance = new RoutineParametersFormatter();
    }
}
