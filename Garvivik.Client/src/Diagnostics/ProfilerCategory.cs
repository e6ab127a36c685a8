/*
 * Defines a fixed set of profiler categories. Each one pairs a name with a display color chosen by
 * index from the shared standard color list, and no two categories use the same index.
 */
using System.Runtime.CompilerServices;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Diagnostics
{
    public class ProfilerCategory
    {
        public static ProfilerCategory RealmConnection { get; } = new ProfilerCategory(KnownColors.StandardColors[2]);
        public static ProfilerCategory RealmRawAccess { get; } = new ProfilerCategory(KnownColors.StandardColors[3]);
        public static ProfilerCategory RealmUserDefined { get; } = new ProfilerCategory(KnownColors.StandardColors[4]);
        private static readonly ProfilerCategory HttpAccess = new ProfilerCategory(KnownColors.StandardColors[6]);
        public static ProfilerCategory Logics { get; } = new ProfilerCategory(KnownColors.StandardColors[5]);

        private readonly string _name;
        private readonly Color _color;

        /// <summary>
        /// Only the static categories and subclasses can create instances. When no name is passed,
        /// the compiler supplies the name of the calling member.
        /// </summary>
        protected ProfilerCategory(
            Color color,
            [CallerMemberName] string name = ""
        )
        {
            _name = name;
            _color = color;
        }
    }
}
