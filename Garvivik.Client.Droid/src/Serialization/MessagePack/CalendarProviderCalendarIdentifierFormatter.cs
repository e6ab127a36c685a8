/*
 * Stores a CalendarProviderCalendarIdentifier as one 64-bit integer and rebuilds it from that
 * integer on read.
 */
using Garvivik.Client.Droid.Interop;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    /// <summary>
    /// <see cref="CalendarProviderCalendarIdentifier"/> に関して MessagePack フォーマッターの実装を提供するクラスです。
    /// </summary>
    public class CalendarProviderCalendarIdentifierFormatter : IMessagePackFormatter<CalendarProviderCalendarIdentifier>
    {
        public static readonly CalendarProviderCalendarIdentifierFormatter Instance = new CalendarProviderCalendarIdentifierFormatter();

        public void Serialize(ref MessagePackWriter writer, CalendarProviderCalendarIdentifier value, MessagePackSerializerOptions options)
        {
            // WriteInt64 always emits the full nine-byte int64 form, so small identifiers do not
            // shrink. This differs from the compact Write used for instance identifiers.
            writer.WriteInt64(value.UnsafeGetValue());
        }

        public CalendarProviderCalendarIdentifier Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // ReadInt64 also accepts compact integer forms, so a value written with Write would
            // decode the same way.
            return new CalendarProviderCalendarIdentifier(reader.ReadInt64());
        }
    }
}
