/*
 * Resolves where the old app kept its data: the Android data directory from ApplicationInfo, its
 * databases, shared_prefs and files subfolders, and a working directory under the new app's cache.
 * Each property builds a fresh path object on every read. Clean empties a directory recursively
 * while keeping excluded files, logging each entry it cannot delete instead of throwing.
 */
using System;
using System.Linq;
using Android.App;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    /// <summary>
    /// 0系で使用しているファイルパス等の定義。
    /// </summary>
    public static class Locations
    {
        private const string _workingDirectoryName = "MigrationFromV1";

        /// <summary>
        /// 0系において利用可能な状態にあるローデータのルートディレクトリ。
        /// </summary>
        public static DirectoryPath RawDataDirectory => DataDirectory;

        /// <summary>
        /// 0系において利用可能な状態にあるデータの格納されているルートディレクトリ。
        /// </summary>
        public static DirectoryPath DataDirectory => new DirectoryPath(Application.Context.ApplicationInfo.DataDir);

        /// <summary>
        /// 0系で使用していたDatabaseの格納場所のルートディレクトリ。
        /// </summary>
        public static DirectoryPath DatabaseDirectory => RawDataDirectory.ChildDirectory("databases");

        /// <summary>
        /// 0系で使用していたSharedPreferencesの格納場所。
        /// </summary>
        public static DirectoryPath SharedPreferencesDirectory => RawDataDirectory.ChildDirectory("shared_prefs");

        /// <summary>
        /// 移行時に用いるワーキングディレクトリの格納場所。0系の影響をうけないような場所に作成する。
        /// </summary>
        public static DirectoryPath WorkingDirectory => PlatformGarvivikApplication.Current.Directories.Cache.ChildDirectory(_workingDirectoryName).AsDestructive();

        /// <summary>
        /// 0系で使用していたSQLiteファイルを取得する。
        /// </summary>
        public static DatabaseFiles OriginalDatabaseFiles => new DatabaseFiles(DatabaseDirectory);

        /// <summary>
        /// 0系で使用していた添付ファイルのルートディレクトリ。
        /// </summary>
        public static DirectoryPath AttachmentsDirectory => DataDirectory.ChildDirectory("files").ChildDirectory("Attachments");

        /// <summary>
        /// 0系で使用していた大きなサイズの画像添付ファイルが格納されているディレクトリ。
        /// </summary>
        public static DirectoryPath LargeAttachmentsDirectory => AttachmentsDirectory.ChildDirectory("large_image");

        /// <summary>
        /// 0系で使用されていた Preference ファイルのパス。
        /// </summary>
        public static FilePath OriginalSharedPreferencesFile => SharedPreferencesDirectory.ChildFile("lbdroid_prf.xml");

        /// <summary>
        /// 0系において使用されていたフォルダのパスを返す。
        /// </summary>
        public static DirectoryPath[] UsedDirectories => new[]
        {
            AttachmentsDirectory,
            DataDirectory.ChildDirectory("files").ChildDirectory("stamps"),
        };

        /// <summary>
        /// 指定されたディレクトリをクリーンアップする。<br/>
        /// このメソッドでクリアできるのは <paramref name="target"/> のファイルとフォルダである。
        /// </summary>
        public static void Clean(DirectoryPath target)
        {
            // An empty exclusion list lets every file and subfolder of target be removed.
            Clean(target, excludes: new FilePath[] { });
        }

        /// <summary>
        /// 指定されたディレクトリをクリーンアップする。<br/>
        /// このメソッドでクリアできるのは <paramref name="target"/> のファイルとフォルダである。<br/>
        /// また、<paramref name="excludes"/> のパスに含まれるものはこのメソッドによって削除されない。
        /// </summary>
        public static void Clean(DirectoryPath target, FilePath[] excludes)
        {
            // A missing target is a no-op, which also ends recursion for a subdirectory that is
            // already gone.
            if (!target.Exists())
            {
                return;
            }
            
            // Each entry is deleted in its own try block, so one failure is logged and the
            // remaining entries are still processed.
            void tryClean(FileSystemPath path)
            {
                try
                {
                    switch (path)
                    {
                        case FilePath filePath:
                            filePath.AsDestructive().Delete();
                            break;

                        case DirectoryPath directory:
                            // The directory is cleaned recursively with the same excludes first;
                            // it is removed only when nothing remains in it afterwards.
                            Clean(directory, excludes);
                            if (!directory.EnumerateFiles("*").Any() && !directory.EnumerateDirectories("*").Any())
                            {
                                directory.AsDestructive().DeleteAll();
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"削除できませんでした: {path.Name}");
                }
            }

            // Only direct files are filtered here; files deeper down are filtered by the recursive
            // call, which receives the same excludes. The target directory itself is never
            // deleted. A directory that keeps an excluded file stays, and so do its parents, since
            // they are then not empty.
            foreach (var file in target.EnumerateFiles("*").Where(x => excludes.All(y => x != y)).Select(x => x.AsDestructive()))
            {
                tryClean(file);
            }

            // Directories are not matched against excludes, because excludes holds file paths;
            // they are always recursed into.
            foreach (var directory in target.EnumerateDirectories("*"))
            {
                tryClean(directory);
            }
        }
    }
}
