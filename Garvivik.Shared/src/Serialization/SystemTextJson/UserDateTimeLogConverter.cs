/*
 * Write-only JSON converter that writes a UserDateTime as a string in the log format; reading
 * throws, so it fits output only.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson
{
	public class UserDateTimeLogConverter : JsonConverter<UserDateTime>
	{
        public override UserDateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Any attempt to deserialize with this converter in the options fails here.
            throw new NotSupportedException();
        }

        public override void Write(Utf8JsonWriter writer, UserDateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString(Serializer.LogFormats.UserDateTime));
        }
    }
}
