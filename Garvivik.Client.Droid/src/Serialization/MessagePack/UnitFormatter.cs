/*
 * Stores System.Reactive's Unit as a single nil, since the value carries no data; reading consumes
 * that nil and returns Unit.Default.
 */
using System.Reactive;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class UnitFormatter : IMessagePackFormatter<Unit>
    {
        public void Serialize(ref MessagePackWriter writer, Unit value, MessagePackSerializerOptions options)
        {
            writer.WriteNil();
        }

        public Unit Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // The nil must still be consumed so that the reader moves past this field.
            reader.ReadNil();
            return Unit.Default;
        }

        public static readonly UnitFormatter Instance = new UnitFormatter();
    }
}
