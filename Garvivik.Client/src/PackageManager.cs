/*
 * Keeps the in-memory list of loaded theme packages and manages their on-disk copies in the
 * package cache. Directories are named by PackageId.ToFileSystemName, and the name is parsed back
 * to find the id and asset version. metadata.json supplies the type and metadata version, and the
 * registered loaders turn the directory into a package. When two copies share an id, the higher
 * asset version is kept. Install extracts a zip into the cache. ReloadPackageAsync downloads when
 * needed and reloads, guarded by a per-id in-progress set that ExistsWithCheck also consults.
 */
using System ;
using System . Collections . Concurrent ;
using System . Collections . Generic ;
using System . IO . Compression ;
using System . Linq ;
using System . Text ;
using System . Threading ;
using System . Threading . Tasks ;
using JetBrains . Annotations ;
using Garvivik . Client . Infrastructures ;
using Garvivik . Client . Themes ;
using Garvivik . Shared ;
using Garvivik . Shared . Collections . Generic ;
using Garvivik . Shared . Serialization ;
using Mio ;
using Mio . Destructive ;
using Nito . AsyncEx ;
#nullable enable
namespace Garvivik . Client . Packaging
{
    
    public class PackageManager
    {
        /// <summary>
        /// Bit flags combined with |=, so both loading stages can be recorded together; None is
        /// zero.
        /// </summary>
        [Flags]
        public enum Status
        {
            None,
            BuiltinThemeLoaded = 1,
            DeployedThemeLoaded = 1 << 1
        }
        /// <summary>
        /// Tried in registration order; each returns null for inputs it does not handle.
        /// </summary>
        private readonly List<Func<DirectoryPath, (PackageId id, int metadataVersion, int assetVersion), IGarvivikPackage?>> _packageLoaders;
        private readonly SortedList<ThemeId, IGarvivikTheme> _themes;
        public ReadOnlySortedList<ThemeId, IGarvivikTheme> Themes { get; }
        public Status CurrentStatus { get; private set; }
        /// <summary>
        /// Used as a concurrent set, so only the keys matter: an id is present while
        /// ReloadPackageAsync is working on it.
        /// </summary>
        private readonly ConcurrentDictionary<PackageId, byte> _packageUpdatingList = new ConcurrentDictionary<PackageId, byte>();
        internal PackageManager ( )
        {
            _packageLoaders = new List<Func<DirectoryPath, (PackageId id, int metadataVersion, int assetVersion), IGarvivikPackage?>>();
            _themes = new SortedList<ThemeId, IGarvivikTheme>();
            Themes = new ReadOnlySortedList<ThemeId, IGarvivikTheme>(_themes);
        }

        public void RegisterPackageLoader(Func<DirectoryPath, (PackageId id, int metadataVersion, int assetVersion), IGarvivikPackage?> loader)
        {
            _packageLoaders.Add(loader);
        }
  
        public IGarvivikPackage? Load(DirectoryPath packageDirectory)
        {
            // For example, a directory named "theme.12-v3" yields theme id 12 and asset version 3.
            // A name that does not parse returns null before any file is read.
            var (id, assetVersion) = PackageId.FromFileSystemName(packageDirectory . Name);
            if (id == null) return null;
            var metadata = Serializer.Deserialize<SerializedCoreData>(packageDirectory.ChildFile("metadata.json").ReadAllText());
            if (metadata == null)
            {
                Logger.Error("メタデータファイルのデシリアライズに失敗");
                return null;
            }
            Logger.Info($"パッケージのロード (mdVersion = {metadata.MetadataVersion}): {packageDirectory . Name}");
            // This throw sits outside the try below, so a type mismatch reaches the caller instead
            // of being logged and turned into null.
            if (metadata . Type != id . Value . Type) throw new InvalidOperationException("パッケージ種別が不一致");
            try
            {
                // Select is lazy, so FirstOrDefault stops invoking loaders at the first non-null
                // result. Any exception from a loader or from Load(package) is logged and yields
                // null.
                var package = _packageLoaders.Select(x => x(packageDirectory, (id.Value, metadata.MetadataVersion, assetVersion))).FirstOrDefault(x => x != null);
                if (package == null) throw new NotSupportedException($"{packageDirectory} (type={metadata . Type}, mdVersion={metadata . MetadataVersion}) はサポートされていません"); 
                return Load(package);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{id.Value} のロードに失敗");
                return null;
            }
        }

        /// <summary>
        /// Returns whichever package ends up held for the id. A new id is added. For an existing
        /// id, an equal asset version keeps the loaded one, a lower version keeps the loaded one,
        /// and a higher version replaces it. For example, with version 2 loaded and version 3
        /// offered, caches 2 and 1 are deleted and 3 is stored.
        /// </summary>
        public IGarvivikPackage Load(IGarvivikPackage package)
        {
            switch (package)
            {
                case IGarvivikTheme theme:
                    if (_themes.TryGetValue(theme.Id, out var oldTheme))
                    {
                        if (oldTheme.AssetVersion != theme.AssetVersion)
                        {
                            if(theme.AssetVersion <= oldTheme.AssetVersion)
                            {
                                return oldTheme;
                            }
                            Logger.Info($"{theme.Id} は既にロードされていますが、アセットバージョンが古いため再ロードします (AssetVersion: loaded {oldTheme.AssetVersion}, package {package.AssetVersion})");
                            // Passing true deletes only older cache directories and leaves _themes
                            // alone; the replacement is stored on the next line.
                            DeleteOldPackageCache(new PackageId(theme.Id), (int)theme.AssetVersion, true);
                            this._themes[theme.Id] = theme;
                            return theme;
                        }
                        Logger.Info($"{theme.Id} は既にロードされているのでスキップします (ID が同じなだけで同一パッケージである保証がないことに注意)(AssetVersion: loaded {oldTheme.AssetVersion}, package {package.AssetVersion})");
                        return oldTheme;
                    }
                    _themes.Add(theme.Id, theme);
                    return theme;
                default:
                    throw new ArgumentException("Unknown type", nameof(package));
            }
        }



        /// <summary>
        /// Scans the current-theme directory first, then the package cache, loading only
        /// subdirectories that contain metadata.json. Because Load keeps the higher asset version,
        /// a theme in both places ends up at its newer copy. At equal versions, the copy from the
        /// current-theme directory stays. A type-mismatch exception from Load leaves this loop
        /// early, and the status flag is not set.
        /// </summary>
        public void LoadAllDeployed()
        {
            Logger.Info("配置済みパッケージをロードします。");
            var dirs = GarvivikApplication . Current . Directories . CurrentTheme . EnumerateDirectories("*")
                .Select(x => x.ChildFile("metadata.json"))
                .Where(x => x.Exists());
            foreach (var dir in dirs)
            { 
                Load(dir . Parent);
            }
            var cachedDirs = GarvivikApplication . Current . Directories . PackageCache . EnumerateDirectories("*")
             .Select(x => x.ChildFile("metadata.json"))
                .Where(x => x.Exists());
            foreach (var dir in cachedDirs)
            {
                Load(dir.Parent);
            }
            CurrentStatus |= Status.DeployedThemeLoaded;
            Logger.Info("配置済みパッケージのロードが完了しました。");
        }

        public async Task<FilePath> DownloadPackageAsync(DirectoryPath path, ThemeId id, int assetVersion)
        {
            
            // A GUID-based file name keeps concurrent downloads into the same directory from
            // colliding.
            var downded = path.ChildFile($"Package_{Guid.NewGuid():N}.zip");
            try
            {
                var httpClient = new GarvivikApiClient(GarvivikApplication.Current.UserContext);
                var binary = await httpClient.Asset.GetPackageAsync(id, assetVersion);
                await downded . AsDestructive () . WriteAsync(binary);
            }
            catch
            {
                downded.AsDestructive().Delete();
            }
            return downded;
        }


        /// <summary>
        /// The archive must have metadata.json at its root or nothing is written. Any existing
        /// cache directory for this id and version is wiped before extraction, so no files from an
        /// earlier install remain. ReloadPackageAsync passes isNeedLoad false and loads on its own
        /// afterwards.
        /// </summary>
        public void Install(FilePath zipFile, PackageId packageId, int version, bool isNeedLoad = true)
        {
            using var archive = ZipFile . Open(zipFile . AsDestructive () .FullName, ZipArchiveMode.Read, Encoding.UTF8);
            if (archive.GetEntry("metadata.json") == null)
            {
                throw new InvalidOperationException("Invalid package");
            }
            
            // The cache handle is disposed at the end of the method, so it covers the delete,
            // create and extract steps.
            using var dest = GarvivikApplication.Current.Directories.GetPackageCache(packageId, version);
            if (dest.PackageDirectory . Exists())
            {
                //既存ファイルの削除
                dest.PackageDirectory.AsDestructive().DeleteAll();
            }
            dest.PackageDirectory.EnsureCreated();
            archive.ExtractZip(dest.PackageDirectory);
            if (isNeedLoad)
            {
                Load (dest.PackageDirectory);
            }
        }

        /// <summary> 指定したディレクトリ配下にパッケージをコピーする </summary>
        public void CopyTo(IGarvivikPackage package, DirectoryPath destination)
        {
            // The existence check and the copy source are both the package cache; the destination
            // only receives the copy.
            if (!Exists(package, GarvivikApplication.Current.Directories.PackageCache))
            {
                throw new ArgumentException($"パッケージ {package.PackageId}, {package.Name}, {package.AssetVersion} は {destination} には存在しません。");
            }
            using var src = GarvivikApplication.Current.Directories.GetPackageCache(package.PackageId, package.AssetVersion);
            using var dest = GarvivikApplication.Current.Directories.GetPackage(destination, package.PackageId, package.AssetVersion);
            src.PackageDirectory.CopyTo(dest.PackageDirectory.EnsureCreated().AsDestructive());
        }

        public bool Exists(IGarvivikPackage package, DirectoryPath destination)
        {
            using var packageDirectory = GarvivikApplication.Current.Directories.GetPackage(destination, package.PackageId, package.AssetVersion);
            return packageDirectory . PackageDirectory.Exists();
        }

        /// <summary>
        /// While a reload for the id is in progress, this reports false without touching the
        /// directory. Otherwise the package handle is returned undisposed, so the caller owns it
        /// and must dispose it.
        /// </summary>
        public  (bool isExist, GarvivikDirectories.PackageDirectoryWithLock lockObj) ExistsWithCheck(PackageId id, int assetVersion, DirectoryPath destination)
        {
            if (_packageUpdatingList.ContainsKey(id))
            {
                return (false, null);
            }
            else
            {
                var dir = GarvivikApplication.Current.Directories.GetPackage(destination, id, assetVersion);
                return (dir.PackageDirectory.Exists(), dir);
            }
        }

        /// <summary>
        /// Built-in packages are left in place. The cache directory is deleted before the type
        /// switch, so for a non-theme type the files are gone when the exception is thrown.
        /// </summary>
        public void Uninstall(IGarvivikPackage package)
        {
            if(package.IsBuiltin) return;
            // Uses AssetVersion for the cache path, as install and lookup do.
            using (var dir = GarvivikApplication.Current.Directories.GetPackageCache(package.PackageId, package.AssetVersion))
            {
                dir . PackageDirectory.AsDestructive().DeleteAll();
            }
            switch (package.PackageId.Type)
            {
                case PackageType.Theme:
                    _themes.Remove(package.PackageId.ToThemeId());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Deletes cache directories for every version below assetVersion. For example,
        /// assetVersion 3 deletes versions 2 and 1, while 1 or less deletes nothing. With
        /// isCacheDeleteOnly false, a loaded theme with a lower asset version is also dropped from
        /// _themes.
        /// </summary>
        public void DeleteOldPackageCache(PackageId packageId, int assetVersion, bool  isCacheDeleteOnly)
        {
            if (!isCacheDeleteOnly)
            {
                if (_themes.TryGetValue(packageId.ToThemeId(), out var theme))
                {
                    if (theme.AssetVersion < assetVersion)
                    {
                        _themes.Remove(theme.Id);
                    }
                }
            }
            for (var i = assetVersion - 1; 0 < i; i --)
            {
                using var dir = GarvivikApplication.Current.Directories.GetPackageCache(packageId, i);
                dir.PackageDirectory.AsDestructive().DeleteAll();
            }
        }

        /// <summary>
        /// Returns null at once if another reload of the same id is running. Otherwise it clears
        /// older caches, drops the theme from memory, downloads and installs when the cache
        /// directory is missing, and loads from the cache.
        /// </summary>
        public async Task<IGarvivikPackage?> ReloadPackageAsync(PackageId packageId, int assetVersion, DirectoryPath baseDirectory)
        {
            if (!_packageUpdatingList.TryAdd(packageId, 0))
            {
                return null;
            }
            try
            {
                var themeId = packageId.ToThemeId();
                DeleteOldPackageCache(packageId, assetVersion, true);
                // Removal is needed because Load skips a package whose id and asset version are
                // already loaded; without it, the reloaded instance would never replace the old
                // one.
                _themes.Remove(themeId);
                var isExist = true;
                using (var dir = await GarvivikApplication.Current.Directories.GetPackageCacheAsync(packageId, assetVersion))
                {
                    isExist = dir.PackageDirectory.Exists();
                }
                if (!isExist)
                {
                    // Installed without loading, so the load below is the single load for this
                    // reload.
                    Install(await DownloadPackageAsync(baseDirectory, themeId, assetVersion), packageId, assetVersion, false);
                }
                using (var dir = await GarvivikApplication.Current.Directories.GetPackageCacheAsync(packageId, assetVersion))
                {
                    return Load(dir.PackageDirectory);
                }
            }
            finally
            {
                // Runs on every exit path, including exceptions, so a failed reload does not leave
                // the id blocked for later reloads or for ExistsWithCheck.
                _packageUpdatingList.Remove(packageId, out var t); 
            }
        }

        public void NotifyBuiltinThemeLoaded()
        {
            CurrentStatus |= Status.BuiltinThemeLoaded;
        }

        /// <summary>
        /// Only the type and metadata version are read from metadata.json; the attribute marks its
        /// members as used through deserialization.
        /// </summary>
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private class SerializedCoreData
        {
            public PackageType Type { get; set; }
            public int MetadataVersion { get; set; }
        }
    }
}
