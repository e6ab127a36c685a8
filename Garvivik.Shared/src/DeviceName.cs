/*
 * Holds a device's model name and personal name. It turns them into a single "Model:…, Name:…"
 * string and reads that string back with a regex.
 */
using System.Text.RegularExpressions;

namespace Garvivik.Shared
{
    public readonly struct DeviceName
    {
        private readonly string? _modelName;
        private readonly string? _personalName;

        public DeviceName(string? modelName, string? personalName)
        {
            _modelName = modelName;
            _personalName = personalName;
        }

        /// <summary>
        /// Returns only the model name, which can be null.
        /// </summary>
        public override string ToString() => _modelName;

        public static string? UnsafeGetModelName(DeviceName deviceName) => deviceName._modelName;
        public static string? UnsafeGetPersonalName(DeviceName deviceName) => deviceName._personalName;

        /// <summary>
        /// Null or whitespace parts are written as "()". Reading such a string back gives the
        /// literal "()", not null.
        /// </summary>
        internal string Serialize()
        {
            var modelName = string.IsNullOrWhiteSpace(_modelName) ? "()" : _modelName;
            var personalName = string.IsNullOrWhiteSpace(_personalName) ? "()" : _personalName;

            return $"Model:{modelName}, Name:{personalName}";
        }

        internal static DeviceName Deserialize(string name)
        {
            // Both groups are greedy, so if a name contains ", Name:" the split happens at its
            // last occurrence. A string that does not match gives default, with both names null.
            var match = Regex.Match(name, @"Model:(?<model>.*), Name:(?<personal>.*)");
            return match.Success
                ? new DeviceName(match.Groups["model"].ToString(), match.Groups["personal"].ToString())
                : default;
        }
    }
}
