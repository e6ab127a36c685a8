using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson;

/// <summary>
/// Log-only converter for device names; reading always throws.
/// </summary>
public class DeviceNameLogConverter : JsonConverter<DeviceName>
{
    public override DeviceName Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Reading through a log converter is never supported.
        throw new NotSupportedException();
    }

    public override void Write(Utf8JsonWriter writer, DeviceName value, JsonSerializerOptions options)
    {
        // Only the model name is written; the name the user gave the device stays out of logs.
        writer.WriteStringValue(value.ToString());
    }
}
