/*
 * Stores RepeatOrder as its raw value alone and reads it back as a 32-bit integer.
 * ScheduleFamilyIdFormatter and StampIdKeyFormatter use the same raw form for their optional third
 * element.
 */
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class RepeatOrderFormatter : IMessagePackFormatter<RepeatOrder>
    {
        public void Serialize(ref MessagePackWriter writer, RepeatOrder value, MessagePackSerializerOptions options)
        {
            writer.Write(RepeatOrder.GetRawValue(value));
        }

        public RepeatOrder Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return new RepeatOrder(reader.ReadInt32());
        }

        public static readonly RepeatOrderFormatter Instance = new RepeatOrderFormatter();
    }
}
