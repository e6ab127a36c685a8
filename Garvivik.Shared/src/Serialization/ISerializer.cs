/*
 * A text serializer contract: it writes any object to a TextWriter, optionally formatted, and
 * reads one back.
 */
#nullable enable
using System.Collections.Immutable;
using System.IO;

namespace Garvivik.Shared.Serialization
{
    public interface ISerializer
    {
        void Serialize<T>(TextWriter writer, T obj, bool format = false);

        T Deserialize<T>(TextReader reader);
    }
}
