/*
 * Stores StampPosition as a two-element array [X, Y] and reads the coordinates back as
 * single-precision floats; a stamp at X 0.25, Y 0.5 gives [0.25, 0.5].
 */
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class StampPositionFormatter : IMessagePackFormatter<StampPosition>
    {
        public void Serialize(ref MessagePackWriter writer, StampPosition value, MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(2);
            writer.Write(value.X);
            writer.Write(value.Y);
        }

        public StampPosition Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            var count = reader.ReadArrayHeader();
            // A count other than 2 is rejected before any coordinate is read.
            if (count != 2)
                throw new System.Runtime.Serialization.SerializationException($"要素数が 2 ではなく {count} だったため、{nameof(StampPosition)} をデシリアライズ出来ませんでした。");

            var x = reader.ReadSingle();
            var y = reader.ReadSingle();
            return new StampPosition(x, y);
        }

        public static readonly StampPositionFormatter Instance = new StampPositionFormatter();
    }
}
