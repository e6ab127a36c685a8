/*
 * Encodes BillingProductId as the single string returned by UnsafeGetValue and rebuilds it from a
 * string on read.
 */
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    /// <summary>
    /// <see cref="BillingProductId"/> に関して MessagePack フォーマッターの実装を提供するクラスです。
    /// </summary>
    public class BillingProductIdFormatter : IMessagePackFormatter<BillingProductId>
    {
        /// <summary>
        /// The formatter holds no state, so this one shared instance is enough.
        /// </summary>
        public static readonly BillingProductIdFormatter Instance = new BillingProductIdFormatter();

        public void Serialize(
            ref MessagePackWriter writer,
            BillingProductId value,
            MessagePackSerializerOptions options)
        {
            writer.Write(BillingProductId.UnsafeGetValue(value));
        }

        public BillingProductId Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // ReadString returns null for a MessagePack nil, and that null is passed straight into
            // the constructor.
            return new BillingProductId(reader.ReadString());
        }
    }
}
