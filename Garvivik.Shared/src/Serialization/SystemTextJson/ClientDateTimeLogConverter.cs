/*
 * Write-only log converter that renders a JstClientDateTime as a string in the shared log
 * date-time format; reading is refused.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson;

public class ClientDateTimeLogConverter : JsonConverter<JstClientDateTime>
{
    public override JstClientDateTime Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Deserializing with this converter always throws, so register it only on options used for
        // writing logs.
        throw new NotSupportedException();
    }

    public override void Write(Utf8JsonWriter writer, JstClientDateTime value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString(Serializer.LogFormats.JstDateTime));
    }
}
