/*
 * Holds the client's storage roots and hands out file paths and package folders beneath them.
 * EnsureCreated creates each root; Temp is deleted first and then recreated, so it starts empty.
 * Package folders are handed out under a per-path semaphore kept in a shared dictionary. Only one
 * caller at a time holds a given package directory, until it disposes the returned
 * PackageDirectoryWithLock. Deleting a database also removes the Realm management directory and
 * lock file that sit beside it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Packaging;
using Mio;
using Mio.Destructive;
using Nito.AsyncEx;

namespace Garvivik.Client.Infrastructures
{
    public class GarvivikDirectories
    {
        public DirectoryPath Outbox            { get; }   // アップロード待ち写真の格納場所
        public DirectoryPath Databases         { get; }   // Realm のデータベースの格納場所（アップロード不要）
        public DirectoryPath Preferences       { get; }   // 設定ファイルの格納場所（アップロード不要）
        public DirectoryPath Logs              { get; }   // ログファイルの格納場所
        public DirectoryPath Cache             { get; }   // シーンパッケージやフォントキャッシュなど、削除しても問題ない揮発性のキャッシュの格納場所
        public DirectoryPath PersistentCache   { get; }   // カレントテーマのように、永続化したい非揮発性のキャッシュ
        public DirectoryPath Temp              { get; }   // 一時ファイルの格納場所。アプリケーションの開始時に削除される。

        /// <summary>
        /// Each read of these three properties builds the child path and creates the folder if it
        /// is missing, so callers always get a folder that exists.
        /// </summary>
        public DirectoryPath PackageCache => Cache.ChildDirectory("Packages").EnsureCreated();
        public DirectoryPath AttachmentCache => Cache.ChildDirectory("Attachments").EnsureCreated();
        public DirectoryPath CurrentTheme => PersistentCache.ChildDirectory("CurrentTheme").EnsureCreated();

        public GarvivikDirectories(
            DirectoryPath outbox, DirectoryPath databases, DirectoryPath preferences,
            DirectoryPath logs, DirectoryPath cache, DirectoryPath persistentCache, DirectoryPath temp)
        {
            Outbox      = outbox;
            Databases   = databases;
            Preferences = preferences;
            Logs        = logs;
            Cache       = cache;
            PersistentCache = persistentCache;
            Temp        = temp;
        }

        public void EnsureCreated()
        {
            Outbox.EnsureCreated();
            Databases.EnsureCreated();
            Preferences.EnsureCreated();
            Logs.EnsureCreated();
            Cache.EnsureCreated();
            PersistentCache.EnsureCreated();

            // Deleting before recreating leaves Temp empty after every call, not just the first
            // one.
            try
            {
                Temp.AsDestructive().DeleteAll();
            }
            catch (DirectoryNotFoundException)
            {
                // 初回起動時は存在しないので、スルー。
            }
            Temp.EnsureCreated();
        }

        public FilePath GetDatabase(string fileName)
        {
            return GetFile(Databases, fileName);
        }

        /// <summary>
        /// Only a missing management directory is tolerated here. The deletes of the main file and
        /// of the lock file are not wrapped in a catch.
        /// </summary>
        public void DeleteDatabase(FilePath databaseFile)
        {
            databaseFile.AsDestructive().Delete();

            // EXPERIMENTAL: Realm が使っていると消せないようだ。
            // EXPERIMENTAL: 本体と lock がないのに managemnt だけあるということもあったのでそれぞれ個別に消す設計に。
            // EXPERIMENTAL: managemnt だけは Object Server 機能を使っていた場合に生成されるもので、存在しないと消すことできないっぽい。
#pragma warning disable CS0618 // 型またはメンバーが旧型式です
            try
            {
                // The management entry is a directory, so its path is rebuilt as a destructive
                // directory path and deleted recursively rather than as a file.
                new DestructiveDirectoryPath(databaseFile.WithExtension("realm.management").AsDestructive().FullName).DeleteAll();
            }
            catch (DirectoryNotFoundException)
            {
                // Object Server 機能を使っていない場合は存在しないので、スルー。
            }
#pragma warning restore CS0618 // 型またはメンバーが旧型式です
            databaseFile.WithExtension("realm.lock").AsDestructive().Delete();
        }

        /// <summary>
        /// Does not look at Databases; the path comes from the application's repository settings.
        /// </summary>
        public FilePath GetCurrentDatabase(IGarvivikApplication application)
        {
            return application.Repositories.RepositoryFactory.RepositorySettings.DatabasePath;
        }

        public FilePath GetLog(string fileName)
        {
            return GetFile(Logs, fileName);
        }

        public PackageDirectoryWithLock GetPackageCache(PackageId id, int assetVersion)
        {
            return GetPackage(PackageCache, id, assetVersion);
        }

        public Task<PackageDirectoryWithLock> GetPackageCacheAsync(PackageId id, int assetVersion)
        {
            return GetPackageAsync(PackageCache, id, assetVersion);
        }

        /// <summary>
        /// Blocks until the semaphore for this package path is free. The lock is released only when
        /// the returned object is disposed, so an undisposed result blocks every later caller for
        /// the same path.
        /// </summary>
        public PackageDirectoryWithLock GetPackage(DirectoryPath parentDirectory, PackageId id, int assetVersion)
        {
            var packageDirectory = parentDirectory.ChildDirectory(id.ToFileSystemName(assetVersion));
            // The dictionary is keyed by full path, so different DirectoryPath instances for the
            // same folder share one semaphore. SemaphoreSlim(1, 1) admits a single holder, and
            // entries stay in the dictionary once added.
            var lockObject = _packageLockObjects.GetOrAdd(packageDirectory.AsDestructive().FullName, _ => new SemaphoreSlim(1, 1));
            lockObject.Wait();

            return new PackageDirectoryWithLock(packageDirectory, Disposable.Create(() => lockObject.Release()));
        }

        /// <summary>
        /// This is the async twin of GetPackage. It uses the same dictionary and semaphore, so sync
        /// and async callers exclude each other for the same package folder.
        /// </summary>
        public async Task<PackageDirectoryWithLock> GetPackageAsync(DirectoryPath parentDirectory, PackageId id, int assetVersion)
        {
            var packageDirectory = parentDirectory.ChildDirectory(id.ToFileSystemName(assetVersion));
            var lockObject = _packageLockObjects.GetOrAdd(packageDirectory.AsDestructive().FullName, _ => new SemaphoreSlim(1, 1));
            await lockObject.WaitAsync();

            return new PackageDirectoryWithLock(packageDirectory, Disposable.Create(() => lockObject.Release()));
        }

        /// <summary>
        /// Creates only the parent directory, not the file itself, so the caller can open the
        /// returned path for writing right away.
        /// </summary>
        public FilePath GetFile(DirectoryPath directory, string path)
        {
            var file = directory.ChildFile(path);
            file.Parent.EnsureCreated();
            return file;
        }

        private readonly ConcurrentDictionary<string, SemaphoreSlim> _packageLockObjects = new ConcurrentDictionary<string, SemaphoreSlim>();

        /// <summary>
        /// Ties a package directory to the release of its semaphore. Dispose runs the release
        /// action given by GetPackage or GetPackageAsync.
        /// </summary>
        public class PackageDirectoryWithLock : IDisposable
        {
            public DirectoryPath PackageDirectory { get; }
            private readonly IDisposable _releaseOperation;

            public PackageDirectoryWithLock(DirectoryPath packageDirectory, IDisposable releaseOperation)
            {
                PackageDirectory = packageDirectory;
                _releaseOperation = releaseOperation;
            }

            public void Dispose()
            {
                _releaseOperation.Dispose();
            }
        }
    }
}
