/*
 * Stores UserDate as the unsigned integer from SerializeToUint and rebuilds it with
 * UserDate.Deserialize; RoutineParametersFormatter uses the same form for RepeatEndsOn.
 */
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class UserDateFormatter : IMessagePackFormatter<UserDate>
    {
        public void Serialize(ref MessagePackWriter writer, UserDate value, MessagePackSerializerOptions options)
        {
            writer.Write(value.SerializeToUint());
        }

        public UserDate Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return UserDate.Deserialize(reader.ReadUInt32());
        }

        public static readonly UserDateFormatter Instance = new UserDateFormatter();
    }
}
