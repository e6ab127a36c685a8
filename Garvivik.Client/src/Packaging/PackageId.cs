/*
 * Identifies a package by type and an integer value, and converts to and from directory names.
 * ToFileSystemName writes "theme.12" for versions below 2 and "theme.12-v3" for version 3.
 * FromFileSystemName parses those forms back, reading a missing suffix as version 1. Versions 0
 * and 1 therefore produce the same name and both read back as 1.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client.Packaging
{
    public readonly struct PackageId
    {
        public PackageType Type => type;
        private readonly PackageType type;
        private readonly int _value;

        public PackageId(PackageType type, int value)
        {
            this.type = type;
            _value = value;
        }

        public PackageId(ThemeId id) : this(PackageType.Theme, ThemeId.UnsafeGetValue(id))
        {
        }


        /// <summary>
        /// Only the "theme" prefix is recognized. Fewer than two dot-separated parts, another
        /// prefix or a non-numeric id gives (null, 0). For example, "theme.7" gives id 7 and
        /// version 1.
        /// </summary>
        public static (PackageId? id, int version) FromFileSystemName(string name)
        {
            var parts = name.Split('.');
            if (parts.Length < 2) return (null, 0);

            switch (parts[0])
            {
                case "theme" when int.TryParse(parts[1].Split("-v")[0], out var id):
                    var version = parts[1].Split("-v").Length < 2 ? 1 : int.Parse(parts[1].Split("-v")[1]);
                    return (new PackageId(PackageType.Theme, id), version);
                default:
                    return (null, 0);
            }
        }

        #region Equality members

        public override bool Equals(object obj) => obj is PackageId && Equals((PackageId) obj);
        /// <summary>
        /// Combines the enum's integer value and the id value with XOR.
        /// </summary>
        public override int GetHashCode() => (int) type ^ _value.GetHashCode();
        /// <summary>
        /// A zero value prints as "PackageId(?)" regardless of type.
        /// </summary>
        public override string ToString() => _value != 0 ? $"PackageId({Type}, {_value})" : "PackageId(?)";

        #endregion

        public bool Equals(PackageId other) => Type == other.Type && _value == other._value;

        public string ToFileSystemName(int version)
        {
            if (version >= 2)
            {
                // The lower-cased type name matches the "theme" prefix that FromFileSystemName
                // accepts.
                return $"{Type.ToString().ToLowerInvariant()}.{_value}-v{version}";
            }
            else
            {
                return $"{Type.ToString().ToLowerInvariant()}.{_value}";
            }
        }

        public ThemeId ToThemeId()
        {
            // Only theme packages convert; any other type throws.
            if (Type != PackageType.Theme) throw new InvalidOperationException("not StampSetId");
            return new ThemeId(_value);
        }
    }
}
