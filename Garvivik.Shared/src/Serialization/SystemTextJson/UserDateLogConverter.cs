/*
 * Write-only log converter that renders a UserDate as a string in the shared log date format;
 * reading is refused.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson;

public class UserDateLogConverter : JsonConverter<UserDate>
{
    public override UserDate Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Deserializing always throws, so use these options only for writing logs.
        throw new NotSupportedException();
    }

    public override void Write(Utf8JsonWriter writer, UserDate value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString(Serializer.LogFormats.Date));
    }
}
