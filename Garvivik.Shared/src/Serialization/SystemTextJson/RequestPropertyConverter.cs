/*
 * Serializes RequestProperty<T> by handing the inner value to a converter for T supplied at
 * construction. In normal mode a property with no value cannot be written and throws; in log mode
 * it becomes a placeholder string, so logging an incomplete request still succeeds.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson;

public class RequestPropertyConverter<T> : JsonConverter<Requests.Synchronization.RequestProperty<T>>
{
    private readonly JsonConverter<T> _converter;

    /// <summary>
    /// Chooses between throwing and writing a placeholder when a property has no value.
    /// </summary>
    private readonly bool _forLog;

    public RequestPropertyConverter(JsonConverter<T> converter, bool forLog)
    {
        _converter = converter;
        _forLog = forLog;
    }

    public override Requests.Synchronization.RequestProperty<T> Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // System.Text.Json calls Read only for properties present in the JSON, so a read result
        // always holds a value.
        return new Requests.Synchronization.RequestProperty<T>(_converter.Read(ref reader, typeof(T), options));
    }

    public override void Write(
        Utf8JsonWriter writer,
        Requests.Synchronization.RequestProperty<T> value,
        JsonSerializerOptions options)
    {
        if (!value.HasValue)
        {
            // Example: an unset property shows as "(no value)" in a log line; outside logs,
            // callers must leave such properties out.
            if (_forLog) writer.WriteStringValue("(no value)");
            else throw new NotSupportedException("未指定状態をシリアライズすることは想定されてません (プロパティ自体が omit される想定)");
            return;
        }

        _converter.Write(writer, value.Value, options);
    }
}
