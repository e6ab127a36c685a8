/*
 * Defines two platform profiler categories, each coloured by a fixed entry of the standard
 * palette; CallerMemberName makes each category's name the property it initialises, such as
 * PlatformViewLifecycle.
 */
using System.Runtime.CompilerServices;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Diagnostics
{
    public class PlatformProfilerCategory : Client.Diagnostics.ProfilerCategory
    {
        public static Client.Diagnostics.ProfilerCategory PlatformViewLifecycle { get; } = new PlatformProfilerCategory(KnownColors.StandardColors[10]);
        public static Client.Diagnostics.ProfilerCategory CustomViewLifecycle { get; } = new PlatformProfilerCategory(KnownColors.StandardColors[11]);
        protected PlatformProfilerCategory(Color color, [CallerMemberName]string name = "")
            : base(color, name)
        {
        }
    }
}
