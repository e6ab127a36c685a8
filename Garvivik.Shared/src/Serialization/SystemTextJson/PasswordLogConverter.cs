using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson;

/// <summary>
/// Log-only converter for passwords; reading always throws.
/// </summary>
public class PasswordLogConverter : JsonConverter<Password>
{
    public override Password Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Reading through a log converter is never supported.
        throw new NotSupportedException();
    }

    public override void Write(Utf8JsonWriter writer, Password value, JsonSerializerOptions options)
    {
        // Only a hash of the password is written, never the password itself.
        writer.WriteStringValue(value.ToString());
    }
}
