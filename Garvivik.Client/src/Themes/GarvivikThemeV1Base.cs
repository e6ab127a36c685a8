/*
 * Base for version-1 theme packages: the id and asset version are fixed at construction, while
 * every descriptive value comes from a SerializedData record supplied through an IMetadataLoader.
 * The prefetch loader starts reading on the thread pool as soon as it is created and blocks the
 * first reader until done; the lazy loader reads on first access on the caller's thread. Color and
 * bar properties resolve keys from the record once and cache the result in nullable fields.
 * Subclasses supply IsBuiltin and DownloadedAt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Packaging;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Newtonsoft.Json.Linq;

namespace Garvivik.Client.Themes
{
    public abstract class GarvivikThemeV1Base : IGarvivikTheme, IGarvivikPackage
    {
        public abstract bool IsBuiltin { get; }

        public abstract JstClientDateTime DownloadedAt { get; }

        public ThemeId Id { get; }

        public PackageId PackageId => new PackageId(Id);

        /// <summary>
        /// Virtual; the base reads from metadata, which with a prefetch loader waits for the load
        /// to finish.
        /// </summary>
        public virtual int Version => _metadataLoader.Value.Version;

        public virtual string Name => _metadataLoader.Value.Name;

        public string Description => _metadataLoader.Value.Description;

        public string Copyright => _metadataLoader.Value.Copyright;

        public ThemeId? ParentThemeId => _metadataLoader.Value.ParentThemeId;

        /// <summary>
        /// The nullable field caches the first resolved value, so later reads skip the JSON lookup.
        /// </summary>
        public Color MainColor => _mainColor ??= _metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.Main);

        public Color StatusBarColor => _statusBarColor ??= _metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.StatusBar);

        public ColorPair ControlColor => _controlColor ??= new ColorPair(
            _metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.Control_Background),
            _metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.Control_Foreground));

        public NavigationBar NavigationBar => _navigationBar ??=
            new NavigationBar(_metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.NavigationBar_Background),
                _metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.NavigationBar_Foreground),
                _metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.NavigationBar_Border));

        /// <summary>
        /// Missing TabBar background falls back to RGB 250,250,250, other missing colors to black,
        /// and a missing or non-integer height to null.
        /// </summary>
        public TabBar TabBar => _tabBar ??= new TabBar(_metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.TabBar_Active),
                    _metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.TabBar_Inactive),
                    _metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.TabBar_Background, Color.FromRgb(250, 250, 250)),
                    new ColorPair(_metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.TabBar_CenterButton_Background),
                        _metadataLoader.Value.TryGetColor(GarvivikThemeColorTarget.TabBar_CenterButton_Foreground)),
                    _metadataLoader.Value.TryGetValue(GarvivikThemeDimensionTarget.TabBar_Height));

        public int AssetVersion { get; }

        protected GarvivikThemeV1Base(ThemeId id, int assetVersion, IMetadataLoader metadataLoader)
        {
            Id = id;
            AssetVersion = assetVersion;
            _metadataLoader = metadataLoader;
        }

        private readonly IMetadataLoader _metadataLoader;
        private Color? _mainColor;
        private Color? _statusBarColor;
        private ColorPair? _controlColor;
        private NavigationBar? _navigationBar;
        private TabBar? _tabBar;

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        protected class SerializedData
        {
            public int Version { get; set; }

            public string Name { get; set; } = null!;

            public string Description { get; set; } = null!;

            public string Copyright { get; set; } = null!;

            public ThemeId? ParentThemeId { get; set; }

            public Dictionary<string, Color> Palette { get; set; } = null!;

            public JObject Colors { get; set; } = null!;

            public JObject Dimensions { get; set; } = null!;

            public Color TryGetColor(GarvivikThemeColorTarget target)
            {
                return TryGetColor(target, KnownColors.Black);
            }

            public Color TryGetColor(GarvivikThemeColorTarget target, Color defaultColor)
            {
                // The enum name split on '_' is a path through nested objects, e.g.
                // TabBar_CenterButton_Background reads
                // Colors["TabBar"]["CenterButton"]["Background"]; a missing key or non-object step
                // yields null, and the default is returned.
                var elem = target.ToString().Split('_')
                    .Aggregate((JToken)Colors, (a, e) => (a is JObject) ? a[e] : null)?.ToString();

                if (elem == null) return defaultColor;

                // A value starting with '#' is parsed as a literal color; any other string names a
                // Palette entry, e.g. "primary" reads Palette["primary"], with the default when
                // that name is absent.
                return elem.StartsWith("#", StringComparison.Ordinal) ? Color.Parse(elem) : Palette.GetValueOrDefault(elem, defaultColor);
            }

            public int? TryGetValue(GarvivikThemeDimensionTarget target)
            {
                var elem = target.ToString().Split('_')
                    .Aggregate((JToken)Dimensions, (a, e) => (a is JObject) ? a[e] : null)?.ToString();

                // Empty or non-integer text yields null, e.g. "56" gives 56 but "56.5" gives null.
                if (string.IsNullOrEmpty(elem)) return null;

                if (!int.TryParse(elem, out var result)) return null;

                return result;
            }
        }

        protected static class MetadataLoader
        {
            public static IMetadataLoader Prefetch(Func<SerializedData> loadFunc)
            {
                return new PrefetchMetadataLoader(loadFunc);
            }

            public static IMetadataLoader Lazy(Func<SerializedData> loadFunc)
            {
                return new LazyMetadataLoader(loadFunc);
            }

            private class PrefetchMetadataLoader : IMetadataLoader
            {
                public PrefetchMetadataLoader(Func<SerializedData> loadFunc)
                {
                    // Loading starts at construction; Value blocks on Result, and a failed load
                    // surfaces as an AggregateException on every access.
                    _task = Task.Run(loadFunc);
                }

                public SerializedData Value => _task.Result;

                private readonly Task<SerializedData> _task;
            }

            private class LazyMetadataLoader : IMetadataLoader
            {
                public LazyMetadataLoader(Func<SerializedData> loadFunc)
                {
                    // Lazy<T> built from a delegate alone is thread-safe, runs the delegate once,
                    // and caches an exception it throws.
                    _lazy = new Lazy<SerializedData>(loadFunc);
                }

                public SerializedData Value => _lazy.Value;

                private readonly Lazy<SerializedData> _lazy;
            }
        }

        protected interface IMetadataLoader
        {
            SerializedData Value { get; }
        }
    }
}
