/*
 * Writes ReadOnlyAbstractList<T> as a MessagePack array. Every element goes through the typeless
 * formatter from BundleSerializer, so each one carries its own type and is rebuilt as that type
 * before being cast to T.
 */
using System.Diagnostics.CodeAnalysis;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class ReadOnlyAbstractListFormatter<T> : IMessagePackFormatter<ReadOnlyAbstractList<T>>
    {
        public void Serialize(ref MessagePackWriter writer, [AllowNull] ReadOnlyAbstractList<T> value, MessagePackSerializerOptions options)
        {
            // A null list is written as an empty array, so it comes back as an empty list, not as
            // null.
            writer.WriteArrayHeader(value?.Count ?? 0);
            if (value == null)
                return;

            var typelessFormatter = BundleSerializer.CustomTypelessFormatterResolver.Instance.GetFormatter<object>()!;

            foreach (var x in value)
            {
                typelessFormatter.Serialize(ref writer, x!, options);
            }
        }

        public ReadOnlyAbstractList<T> Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            var oldCount = reader.ReadArrayHeader();
            var array = new T[oldCount];
            var typelessFormatter = BundleSerializer.CustomTypelessFormatterResolver.Instance.GetFormatter<object>()!;

            for (var i = 0; i < oldCount; i++)
            {
                // If a decoded element is not a T, the cast throws InvalidCastException.
                array[i] = (T)typelessFormatter.Deserialize(ref reader, options)!;
            }

            return new ReadOnlyAbstractList<T>(array);
        }
    }
}
