/*
 * Serializes FileSize as its bare raw number and reads it back as a 64-bit integer, so the stored
 * form is a single MessagePack integer.
 */
using System.Diagnostics.CodeAnalysis;
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class FileSizeFormatter : IMessagePackFormatter<FileSize>
    {
        public void Serialize(ref MessagePackWriter writer, FileSize value, MessagePackSerializerOptions options)
        {
            // No array header is written, so the number stands alone in the parent structure.
            writer.Write(FileSize.GetRawValue(value));
        }

        public FileSize Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return new FileSize(reader.ReadInt64());
        }

        public static readonly FileSizeFormatter Instance = new FileSizeFormatter();
    }
}
