/*
 * Stores MarginMinutes as a single integer: Serialize writes its underlying value, and Deserialize
 * reads a 32-bit integer and wraps it again.
 */
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class MarginMinutesFormatter : IMessagePackFormatter<MarginMinutes>
    {
        public void Serialize(ref MessagePackWriter writer, MarginMinutes value, MessagePackSerializerOptions options)
        {
            // ReminderSelectionFormatter writes the margin in this same 32-bit form, so the two
            // stay compatible.
            writer.Write(MarginMinutes.UnsafeGetValue(value));
        }

        public MarginMinutes Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return new MarginMinutes(reader.ReadInt32());
        }

        public static readonly MarginMinutesFormatter Instance = new MarginMinutesFormatter();
    }
}
