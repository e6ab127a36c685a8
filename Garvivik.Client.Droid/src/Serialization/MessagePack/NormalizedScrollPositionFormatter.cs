/*
 * Stores NormalizedScrollPosition as one floating-point number: its Value is written directly,
 * then read back as a single-precision float and passed to the constructor.
 */
using Garvivik.Client.Logics;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class NormalizedScrollPositionFormatter : IMessagePackFormatter<NormalizedScrollPosition>
    {
        public void Serialize(ref MessagePackWriter writer, NormalizedScrollPosition value, MessagePackSerializerOptions options)
        {
            // No array header is written, so the value stands alone in the parent structure.
            writer.Write(value.Value);
        }

        public NormalizedScrollPosition Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return new NormalizedScrollPosition(reader.ReadSingle());
        }

        public static readonly NormalizedScrollPositionFormatter Instance = new NormalizedScrollPositionFormatter();
    }
}
