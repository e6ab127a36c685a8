/*
 * Write-only log converter: a LoginTemporaryEntryToken is written as the string its ToString
 * returns, and any attempt to deserialize one throws NotSupportedException.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson;

public class LoginTemporaryEntryTokenLogConverter : JsonConverter<LoginTemporaryEntryToken>
{
    public override LoginTemporaryEntryToken Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Log output is not meant to be read back into a token.
        throw new NotSupportedException();
    }

    public override void Write(Utf8JsonWriter writer, LoginTemporaryEntryToken value, JsonSerializerOptions options)
    {
        // Only a hash of the token is written, never the token itself.
        writer.WriteStringValue(value.ToString());
    }
}
