/*
 * Stores ReminderSelection as a fixed two-element array of the margin's integer value and the
 * selection flag; a selected 15-minute margin becomes [15, true].
 */
using Garvivik.Client.Logics;
using Garvivik.Shared;
using MessagePack;
using MessagePack.Formatters;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class ReminderSelectionFormatter : IMessagePackFormatter<ReminderSelection>
    {
        public void Serialize(ref MessagePackWriter writer, ReminderSelection value, MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(2);
            writer.Write(MarginMinutes.UnsafeGetValue(value.MarginMinutes));
            writer.Write(value.IsSelected);
        }

        public ReminderSelection Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            var count = reader.ReadArrayHeader();
            // Any other element count is rejected before reading, so a mismatched layout fails
            // with a clear message and later fields are not misread.
            if (count != 2)
                throw new System.Runtime.Serialization.SerializationException($"要素数が 2 ではなく {count} だったため、{nameof(ReminderSelection)} をデシリアライズ出来ませんでした。");

            // Fields are read in the same order that Serialize writes them.
            var marginMinutesValue = reader.ReadInt32();
            var isSelected = reader.ReadBoolean();

            return new ReminderSelection(
                new MarginMinutes(marginMinutesValue),
                isSelected
            );
        }

        public static readonly ReminderSelectionFormatter Instance = new ReminderSelectionFormatter();
    }
}
