/*
 * Encodes ExternalItemKey for MessagePack and decodes it after checking the array length. A
 * payload of the wrong shape therefore fails with SerializationException instead of being read
 * field by field.
 */
using System.Runtime.Serialization;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    /// <summary>
    /// <see cref="ExternalItemKey"/> に関して MessagePack フォーマッターの実装を提供するクラスです。
    /// 種類と識別子の 2 要素の配列として書き込みます。
    /// </summary>
    public class ExternalItemKeyFormatter : IMessagePackFormatter<ExternalItemKey>
    {
        public static readonly ExternalItemKeyFormatter Instance = new ExternalItemKeyFormatter();

        public void Serialize(
            ref MessagePackWriter writer,
            ExternalItemKey value,
            MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(2);
            // The enum goes out as its numeric value, so renumbering ExternalCalendarType members
            // would change what stored keys decode to.
            writer.Write((int) value.Type);
            writer.Write(value.Identifier);
        }

        public ExternalItemKey Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            var length = reader.ReadArrayHeader();
            // For example, a three-element array fails here before any element is read.
            if (length != 2)
            {
                throw new SerializationException(
                    $"要素数が 2 ではなく {length} だったため、{nameof(ExternalItemKey)} をデシリアライズ出来ませんでした。");
            }

            var type = reader.ReadInt32();
            var identifier = reader.ReadString();
            // The int is cast straight back to ExternalCalendarType; the ! only suppresses the
            // nullable warning for a nil identifier.
            return new ExternalItemKey((ExternalCalendarType) type, identifier!);
        }
    }
}
