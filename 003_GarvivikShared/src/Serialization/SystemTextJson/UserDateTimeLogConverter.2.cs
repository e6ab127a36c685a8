using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson;

public partial class UserDateTimeLogConverter : JsonConverter<UserDateTime>
{
    /// <summary>
    /// Used only for writing logs; reading one back always throws NotSupportedException.
    /// </summary>
    public override UserDateTime Read(ref Utf8JsonReader reader, Type objectType, JsonSerializerOptions options)
    {
        throw new NotSupportedException();
    }
}
