/*
 * Groups a SQLite database file with its -wal, -shm and -journal companions in one directory, so
 * they can be copied, deleted or zipped as one unit. Every operation goes through GetFiles, which
 * builds the four paths and keeps only those present on disk, so a missing companion is silently
 * skipped. Exists, and so ThrowIfNotExists, checks only the main file; CopyTo and Archive call it
 * first, while Delete does not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    /// <summary>
    /// SQLite ファイルを表現するためのクラス。
    /// </summary>
    public class DatabaseFiles
    {
        /// <summary>
        /// Every instance uses this one name, because the constructor takes only a directory.
        /// </summary>
        private const string _defaultBodyFilename = "garvivik.db";
        private readonly DirectoryPath _directory;
        private readonly string _body;
        private readonly string _wal;
        private readonly string _shm;
        private readonly string _journal;

        /// <summary>
        /// 現在のインスタンスが表現するファイルが存在するか。
        /// </summary>
        public bool Exists => GetDatabase().Exists();

        /// <summary>
        /// SQLiteファイルが格納されているディレクトリから初期化。
        /// </summary>
        public DatabaseFiles(DirectoryPath directory)
        {
            _directory = directory;
            _body = _defaultBodyFilename;
            // Companion names append a suffix to the main file name, e.g. garvivik.db-wal,
            // garvivik.db-shm and garvivik.db-journal.
            _wal = _defaultBodyFilename + "-wal";
            _shm = _defaultBodyFilename + "-shm";
            _journal = _defaultBodyFilename + "-journal";
        }

        /// <summary>
        /// <paramref name="destination"/> ディレクトリにファイルをすべてコピーする。<br/>
        /// 返されるのは <paramref name="destination"/> ディレクトリで初期化された <see cref="DatabaseFiles"/> インスタンス。
        /// </summary>
        public DatabaseFiles CopyTo(DirectoryPath destination)
        {
            ThrowIfNotExists();

            // Each existing file is paired with a file of the same name in destination, wrapped
            // with AsDestructive as the target of CopyTo.
            foreach (var (file, destFile) in GetFiles().Select(x => (x, destination.ChildFile(x.Name).AsDestructive())))
            {
                file.CopyTo(destFile);
            }

            // The returned instance is rooted at destination, so its Exists reflects the copied
            // main file.
            return new DatabaseFiles(destination);
        }

        /// <summary>
        /// 現在のインスタンスが表現するファイルをすべて削除する。
        /// </summary>
        public void Delete()
        {
            // With no files on disk this loop simply does nothing; no exception is thrown.
            foreach (var x in GetFiles().Select(x => x.AsDestructive()))
            {
                x.Delete();
            }
        }

        /// <summary>
        /// 現在のインスタンスが表現するファイルを、ZIP形式でアーカイブして返す。
        /// </summary>
        public byte[] Archive()
        {
            ThrowIfNotExists();
            
            using var stream = new MemoryStream();
            // leaveOpen is true so the MemoryStream survives the archive's disposal; the archive
            // is completed when this block ends, which is why ToArray comes after it.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var file in GetFiles())
                {
                    // Entries are flat and named by file name only, with no directory part.
                    using var zipStream = zip.CreateEntry(file.Name).Open();
                    using var fileStream = file.OpenRead(FileShare.Read, 4096, FileOptions.Asynchronous);
                    fileStream.CopyTo(zipStream);
                }
            }

            return stream.ToArray();
        }

        /// <summary>
        /// 現在のインスタンス表現されたファイルのうち、SQLiteファイルを返す。
        /// </summary>
        private FilePath GetDatabase() => _directory.ChildFile(_body);

        /// <summary>
        /// 現在のインスタンスに表現されたファイルのみを返す。
        /// </summary>
        private IEnumerable<FilePath> GetFiles() =>
            new[]
            {
                _body,
                _wal,
                _shm,
                _journal
            }
            .Select(x => _directory.ChildFile(x))
            .Where(x => x.Exists());

        /// <summary>
        /// SQLite本体が存在しない場合、<see cref="FileNotFoundException"/> をスローする。
        /// </summary>
        private void ThrowIfNotExists()
        {
            if (!Exists)
            {
                // The message names only the file name, not the directory that was searched.
                throw new FileNotFoundException($"SQLite ファイル '{_body}' が見つかりません。");
            }
        }
    }
}
