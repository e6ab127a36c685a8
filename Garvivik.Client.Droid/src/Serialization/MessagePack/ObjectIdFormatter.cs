/*
 * Two generic formatters for ID structs that write only their underlying number, one for
 * long-based IDs and one for int-based IDs. Neither has an Instance field; the custom resolver
 * builds a closed type such as Int64ObjectIdFormatter<T> by reflection the first time that ID type
 * is requested.
 */
using System.Diagnostics.CodeAnalysis;
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class Int64ObjectIdFormatter<[SuppressMessage("CodeQuality", "IDE0060:未使用のパラメーターを削除します", Justification = "型パラメーターは使用されています。")] T>
        : IMessagePackFormatter<T>
        where T : struct, IObjectId<long>
    {
        public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
        {
            // Writes the bare long, so the ID costs a single integer in the output.
            writer.Write(ObjectId.UnsafeGetValue<T, long>(value));
        }

        public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // ObjectId.Create<T> turns the number back into the requested ID struct.
            return ObjectId.Create<T>(reader.ReadInt64());
        }
    }

    public class Int32ObjectIdFormatter<[SuppressMessage("CodeQuality", "IDE0060:未使用のパラメーターを削除します", Justification = "型パラメーターは使用されています。")] T>
        : IMessagePackFormatter<T>
        where T : struct, IObjectId<int>
    {
        public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
        {
            writer.Write(ObjectId.UnsafeGetValue<T, int>(value));
        }

        public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // Same as the long case, but with a 32-bit integer.
            return ObjectId.Create<T>(reader.ReadInt32());
        }
    }
}
