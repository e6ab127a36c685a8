/*
 * Loads a downloaded theme from a directory on the file system. The metadata.json parser is
 * wrapped in MetadataLoader.Lazy. Image lookup follows the same highest-scale-first PNG search as
 * the built-in theme, but checks each candidate on disk. It also returns null when decoding fails.
 * DownloadedAt is read from the directory's creation time.
 */
using System.Linq;
using Android.Content;
using Android.Graphics;
using Mio;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Serialization;

namespace Garvivik.Client.Droid.Packaging
{
    /// <summary>
    /// ディレクトリベースの JSON 形式のスキンパッケージ。
    /// </summary>
    public class DirectoryBasedGarvivikThemeV1 : GarvivikThemeV1Base, IPlatformGarvivikTheme
    {
        private readonly Context _context;
        private readonly DirectoryPath _packageDirectory;

        public override bool IsBuiltin => false;
        /// <summary>
        /// Computed on every access, so it reflects the directory as it is now on disk.
        /// </summary>
        public override JstClientDateTime DownloadedAt => new JstClientDateTime(_packageDirectory.GetCreationTime());

        public DirectoryBasedGarvivikThemeV1(ThemeId id, int assetVersion, DirectoryPath packageDirectory,
            Context context) :
            base(
                id,
                assetVersion,
                MetadataLoader.Lazy(() =>
                    Serializer.Deserialize<SerializedData>(packageDirectory.ChildFile("metadata.json").ReadAllText()))
            )
        {
            _packageDirectory = packageDirectory;
            _context = context;
        }

        private System.IO.Stream? OpenFileOrNull(ThemeImageResourceName imageResourceName, int scaling)
        {
            // NullIfNotExists makes a missing variant null so the ?. skips opening it. Existing
            // files open read-shared with a 4096-byte buffer.
            return _packageDirectory
                .ChildFile(imageResourceName + (scaling <= 1 ? null : $"@{scaling}x") + ".png")
                .NullIfNotExists()
                ?.OpenRead(System.IO.FileShare.Read, 4096, System.IO.FileOptions.Asynchronous);
        }

        public Bitmap? LoadImage(ThemeImageResourceName imageResourceName)
        {
            // For example, a scaled density of 1.5 rounds up to 2, so "@2x" is tried first and
            // then the plain file.
            var scaling = (int) System.Math.Ceiling(_context.Resources.DisplayMetrics.ScaledDensity);
            var (assetStream, effectiveScaling) = Enumerable.Range(1, scaling).Reverse()
                .Select(x => (assetStream: OpenFileOrNull(imageResourceName, x), scaling: x)).FirstOrDefault(
                    x => x.assetStream != null);

            if (assetStream == null) return null;

            using (assetStream)
            {
                var bitmap = BitmapFactory.DecodeStream(assetStream);
                // DecodeStream returns null for data it cannot decode, and that null is passed on
                // instead of being dereferenced.
                if (bitmap == null) return null;
                bitmap.Density = 160 * effectiveScaling;
                return bitmap;
            }
        }
    }
}
