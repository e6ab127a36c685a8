// Stands in for the app's API server: the content it ships in Data/ (master data, commerce
// catalogue, announcement, alerts, assets, static files), read with the client's serializer.
using System.Collections.Generic;
using System.IO;
using Garvivik.Shared.Serialization;

namespace GarvivikApi
{
    public class ShippedData
    {
        private readonly string _root;
        private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

        public ShippedData(string root)
        {
            _root = root;
        }

        /// <summary>A JSON file under Data/ as T, or null when the file is missing.</summary>
        public T Read<T>(string name) where T : class
        {
            lock (_cache)
            {
                if (_cache.TryGetValue(name, out var cached)) return (T)cached;
                var path = Path.Combine(_root, name);
                var value = File.Exists(path) ? Serializer.Deserialize<T>(File.ReadAllText(path)) : null;
                _cache[name] = value;
                return value;
            }
        }

        /// <summary>The bytes of a file under Data/, or null when missing or outside Data/.</summary>
        public byte[] Bytes(string relativePath)
        {
            var root = Path.GetFullPath(_root) + Path.DirectorySeparatorChar;
            var path = Path.GetFullPath(Path.Combine(_root, relativePath));
            return path.StartsWith(root) && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}
