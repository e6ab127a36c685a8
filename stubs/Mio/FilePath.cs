// Stand-in for Mio.FilePath of the Mio path library (not served here): a file path whose members
// only read; changing the file goes through AsDestructive(). Compared by full path.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Mio.Destructive;

namespace Mio
{
    public class FilePath : FileSystemPath, IEquatable<FilePath>
    {
        public FilePath(string path) : base(path)
        {
        }

        public string NameWithoutExtension => Path.GetFileNameWithoutExtension(FullName);

        public DirectoryPath Parent => new DirectoryPath(Path.GetDirectoryName(FullName));

        public override bool Exists() => File.Exists(FullName);

        /// <summary>This path when the file exists, else null.</summary>
        public FilePath NullIfNotExists() => Exists() ? this : null;

        public DateTimeOffset GetCreationTime() => File.GetCreationTime(FullName);

        public DestructiveFilePath AsDestructive() => new DestructiveFilePath(FullName);

        /// <summary>The same path with its last extension replaced (a.realm → a.realm.lock for "realm.lock").</summary>
        public FilePath WithExtension(string extension) => new FilePath(Path.ChangeExtension(FullName, extension));

        /// <summary>Size in bytes; throws when it does not fit an int (see GetSize64).</summary>
        public int GetSize() => checked((int)GetSize64());

        public long GetSize64() => new FileInfo(FullName).Length;

        public FileStream OpenRead(FileShare share, int bufferSize, FileOptions options)
            => new FileStream(FullName, FileMode.Open, FileAccess.Read, share, bufferSize, options);

        public byte[] ReadAllBytes() => File.ReadAllBytes(FullName);

        public Task<byte[]> ReadAllBytesAsync(CancellationToken cancellationToken = default)
            => File.ReadAllBytesAsync(FullName, cancellationToken);

        public string ReadAllText() => File.ReadAllText(FullName);

        /// <summary>The file's text, or null when the file does not exist.</summary>
        public string TryReadText() => Exists() ? File.ReadAllText(FullName) : null;

        public string[] ReadAllLines() => File.ReadAllLines(FullName);

        /// <summary>Copies the file over destination (replacing it) and returns destination.</summary>
        public DestructiveFilePath CopyTo(DestructiveFilePath destination)
        {
            if (destination == null) throw new ArgumentNullException(nameof(destination));
            File.Copy(FullName, destination.FullName, true);
            return destination;
        }

        /// <summary>Copies the file into directory under the same name (replacing one there).</summary>
        public DestructiveFilePath CopyToDirectory(DirectoryPath directory)
        {
            if (directory == null) throw new ArgumentNullException(nameof(directory));
            return CopyTo(directory.ChildFile(Name).AsDestructive());
        }

        public bool Equals(FilePath other) => other is not null && string.Equals(FullName, other.FullName, StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as FilePath);

        public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(FullName);

        public static bool operator ==(FilePath left, FilePath right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(FilePath left, FilePath right) => !(left == right);

        public DateTimeOffset GetLastWriteTime() => File.GetLastWriteTime(FullName);
    }
}
