/*
 * Loads a theme that ships inside the app's assets under "BuiltinPackages/<package folder>/".
 * Metadata comes from that folder's metadata.json through MetadataLoader.Prefetch, with the
 * deserialization timed in a profiler session. The folder's file listing is built lazily on first
 * use and then reused, so image lookups can check for a file before opening it. LoadImage tries
 * PNG variants from the highest scale that matches the screen down to 1. It tags the decoded
 * bitmap with the density of the variant it found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Mio;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Packaging;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Serialization;

namespace Garvivik.Client.Droid.Packaging
{
    /// <summary>
    /// 組み込みスキンパッケージ。
    /// </summary>
    public class BuiltinGarvivikTheme : GarvivikThemeV1Base, IPlatformGarvivikTheme
    {
        private readonly Context _context;
        /// <summary>
        /// Lazy set of bare file names inside the package folder, because AssetManager.List returns
        /// names without the folder prefix. The folder is listed once, when the first image is
        /// looked up.
        /// </summary>
        private readonly Lazy<IReadOnlyCollection<string>>? _ownedAssetPaths;

        public override bool IsBuiltin => true;
        public override JstClientDateTime DownloadedAt { get; }

        private static string GetMetadataPath(ThemeId themeId) =>
            $"BuiltinPackages/{new PackageId(themeId).ToFileSystemName(1)}/metadata.json";

        public BuiltinGarvivikTheme(ThemeId themeId, Context context) : base(
            themeId, 1,
            MetadataLoader.Prefetch(() =>
            {
                using (Profiler.Instance.CreateSession($"{nameof(BuiltinGarvivikTheme)}({themeId}).Deserialize"))
                {
                    return Serializer.Deserialize<SerializedData>(context.Assets.Open(GetMetadataPath(themeId)));
                }
            }))
        {
            _context = context;
            // There is no download step for built-in themes, so the download time is the creation
            // time of the installed app package at ApplicationInfo.SourceDir.
            DownloadedAt = new JstClientDateTime(new FilePath(context.ApplicationInfo.SourceDir).GetCreationTime());

            var packageDirectory = "BuiltinPackages/" + new PackageId(Id).ToFileSystemName(1);
            _ownedAssetPaths = new Lazy<IReadOnlyCollection<string>>(() =>
                context.Assets.List(packageDirectory).ToHashSet());
        }

        private System.IO.Stream? OpenFileOrNull(ThemeImageResourceName imageResourceName, int scaling)
        {
            var packageDirectory = "BuiltinPackages/" + new PackageId(Id).ToFileSystemName(1);
            var fileName = imageResourceName + (scaling <= 1 ? null : $"@{scaling}x") + ".png";
            // Checking the cached listing lets a missing variant return null without calling
            // Assets.Open on an absent path.
            if (!_ownedAssetPaths!.Value.Contains(fileName))
            {
                return null;
            }

            return _context.Assets.Open($"{packageDirectory}/{fileName}");
        }

        Bitmap? IPlatformGarvivikTheme.LoadImage(ThemeImageResourceName imageResourceName)
        {
            // The scaled density is rounded up to a whole scale, so 2.625 becomes 3 and the
            // candidates are 3, 2 and 1.
            var scaling = (int) Math.Ceiling(_context.Resources.DisplayMetrics.ScaledDensity);
            // The range is reversed so the largest variant comes first. Select is lazy, so
            // FirstOrDefault stops at the first stream that opens. If nothing is found, the
            // default tuple holds a null stream.
            var (assetStream, effectiveScaling) = Enumerable.Range(1, scaling).Reverse()
                .Select(x => (assetStream: OpenFileOrNull(imageResourceName, x), scaling: x)).FirstOrDefault(
                    x => x.assetStream != null);

            if (assetStream == null) return null;

            using (assetStream)
            {
                var bitmap = BitmapFactory.DecodeStream(assetStream);
                // 160 dpi is Android's baseline density, so a bitmap from "@2x" gets 320. That
                // lets Android scale it to the same on-screen size as the 1x file.
                bitmap.Density = 160 * effectiveScaling;
                return bitmap;
            }
        }
    }
}
