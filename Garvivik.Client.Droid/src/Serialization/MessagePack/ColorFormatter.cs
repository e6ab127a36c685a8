/*
 * Stores a Color as the single 32-bit integer from ToInt32 and rebuilds it through the Color
 * constructor that takes that integer.
 */
using Garvivik.Shared.Media;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    /// <summary>
    /// <see cref="Color"/> に関して MessagePack フォーマッターの実装を提供するクラスです。
    /// </summary>
    public class ColorFormatter : IMessagePackFormatter<Color>
    {
        public static readonly ColorFormatter Instance = new ColorFormatter();

        public void Serialize(
            ref MessagePackWriter writer,
            Color value,
            MessagePackSerializerOptions options)
        {
            // Only this integer is written, so the round trip keeps exactly what ToInt32 packs
            // into it.
            writer.Write(value.ToInt32());
        }

        public Color Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return new Color(reader.ReadInt32());
        }
    }
}
