/*
 * Maps a long-backed object ID to and from a bare JSON number, with no wrapper object.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson;

public class Int64ObjectIdConverter<TId> : JsonConverter<TId> where TId : struct, IObjectId<long>
{
    public override TId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // GetInt64 throws if the token is not a number or overflows a long.
        return ObjectId.Create<TId>(reader.GetInt64());
    }

    public override void Write(Utf8JsonWriter writer, TId value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(ObjectId.UnsafeGetValue<TId, long>(value));
    }
}
