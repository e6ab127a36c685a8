/*
 * Stores a CalendarProviderInstanceIdentifier as the one integer from UnsafeGetValue and reads it
 * back as a 64-bit integer into the constructor.
 */
using Garvivik.Client.Droid.Interop;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    /// <summary>
    /// <see cref="CalendarProviderInstanceIdentifier"/> に関して MessagePack フォーマッターの実装を提供するクラスです。
    /// </summary>
    public class CalendarProviderInstanceIdentifierFormatter : IMessagePackFormatter<CalendarProviderInstanceIdentifier>
    {
        public static readonly CalendarProviderInstanceIdentifierFormatter Instance =
            new CalendarProviderInstanceIdentifierFormatter();

        public void Serialize(
            ref MessagePackWriter writer,
            CalendarProviderInstanceIdentifier value,
            MessagePackSerializerOptions options)
        {
            // Unlike the calendar identifier formatter's WriteInt64, Write chooses the compact
            // integer form, so 7 takes one byte instead of nine.
            writer.Write(value.UnsafeGetValue());
        }

        public CalendarProviderInstanceIdentifier Deserialize(ref MessagePackReader reader,
            MessagePackSerializerOptions options)
        {
            // ReadInt64 decodes any integer form that fits a long; a nil or string token throws
            // instead of yielding a default identifier.
            return new CalendarProviderInstanceIdentifier(reader.ReadInt64());
        }
    }
}
