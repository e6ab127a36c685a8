/*
 * Supplies MessagePack formatters that store the shared date and time types as single integers.
 * Each Serialize calls the type's own serialize method and writes the number, and each Deserialize
 * reads an integer of the same width and passes it to the type's Deserialize, so both sides must
 * agree on that width. UserDateTime, JstClientDateTime and JstServerDateTime use 64-bit values,
 * UserTime uses 32-bit, and UserMonth is stored as the unsigned 32-bit form of its first date.
 * None of the formatters keep state, so each exposes one shared Instance.
 */
using MessagePack;
using MessagePack.Formatters;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    /// <summary>
    /// Writes UserDateTime as the long from SerializeToLong and reads it back with
    /// UserDateTime.Deserialize on an Int64.
    /// </summary>
    public class UserDateTimeFormatter : IMessagePackFormatter<UserDateTime>
    {
        /// <summary>
        /// Holds no state, so this single instance can be shared by every resolver that needs it.
        /// </summary>
        public static readonly UserDateTimeFormatter Instance = new UserDateTimeFormatter();

        public void Serialize(
            ref MessagePackWriter writer,
            UserDateTime value,
            MessagePackSerializerOptions options)
        {
            writer.Write(value.SerializeToLong());
        }

        public UserDateTime Deserialize(
            ref MessagePackReader reader,
            MessagePackSerializerOptions options)
        {
            return UserDateTime.Deserialize(reader.ReadInt64());
        }
    }

    public class UserTimeFormatter : IMessagePackFormatter<UserTime>
    {
        public static readonly UserTimeFormatter Instance = new UserTimeFormatter();

        public void Serialize(
            ref MessagePackWriter writer,
            UserTime value,
            MessagePackSerializerOptions options)
        {
            writer.Write(value.SerializeToInt());
        }

        public UserTime Deserialize(
            ref MessagePackReader reader,
            MessagePackSerializerOptions options)
        {
            return UserTime.Deserialize(reader.ReadInt32());
        }
    }

    /// <summary>
    /// Only a month's first date is stored, so reading turns that date back into a month with
    /// ToMonth instead of storing month fields directly.
    /// </summary>
    public class UserMonthFormatter : IMessagePackFormatter<UserMonth>
    {
        public static readonly UserMonthFormatter Instance = new UserMonthFormatter();

        public void Serialize(
            ref MessagePackWriter writer,
            UserMonth value,
            MessagePackSerializerOptions options)
        {
            writer.Write(value.FirstDate.SerializeToUint());
        }

        public UserMonth Deserialize(
            ref MessagePackReader reader,
            MessagePackSerializerOptions options)
        {
            // Reads the same unsigned 32-bit width that Serialize writes with SerializeToUint;
            // reading a different width would not match.
            return UserDate.Deserialize(reader.ReadUInt32()).ToMonth();
        }
    }

    public class JstClientDateTimeFormatter : IMessagePackFormatter<JstClientDateTime>
    {
        public static readonly JstClientDateTimeFormatter Instance = new JstClientDateTimeFormatter();

        public void Serialize(
            ref MessagePackWriter writer,
            JstClientDateTime value,
            MessagePackSerializerOptions options)
        {
            writer.Write(value.SerializeToLong());
        }

        public JstClientDateTime Deserialize(
            ref MessagePackReader reader,
            MessagePackSerializerOptions options)
        {
            return JstClientDateTime.Deserialize(reader.ReadInt64());
        }
    }

    /// <summary>
    /// The writing and reading halves must stay paired: a value written with SerializeToLong only
    /// comes back through JstServerDateTime.Deserialize on an Int64.
    /// </summary>
    public class JstServerDateTimeFormatter : IMessagePackFormatter<JstServerDateTime>
    {
        public static readonly JstServerDateTimeFormatter Instance = new JstServerDateTimeFormatter();

        public void Serialize(
            ref MessagePackWriter writer,
            JstServerDateTime value,
            MessagePackSerializerOptions options)
        {
            writer.Write(value.SerializeToLong());
        }

        public JstServerDateTime Deserialize(
            ref MessagePackReader reader,
            MessagePackSerializerOptions options)
        {
            return JstServerDateTime.Deserialize(reader.ReadInt64());
        }
    }
}
