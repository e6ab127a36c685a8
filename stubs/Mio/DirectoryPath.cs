// Stand-in for Mio.DirectoryPath of the Mio path library (not served here): a directory path whose
// members only read or create it; deleting goes through AsDestructive(). Compared by full path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mio.Destructive;

namespace Mio
{
    public class DirectoryPath : FileSystemPath, IEquatable<DirectoryPath>
    {
        public DirectoryPath(string path) : base(path)
        {
        }

        public override bool Exists() => Directory.Exists(FullName);

        public DestructiveDirectoryPath AsDestructive() => new DestructiveDirectoryPath(FullName);

        public FilePath ChildFile(string name) => new FilePath(Path.Combine(FullName, name));

        /// <summary>A file in this directory under a new random name (the file is not created).</summary>
        public FilePath RandomNamedChildFile() => ChildFile(Guid.NewGuid().ToString("N"));

        public DirectoryPath ChildDirectory(string name) => new DirectoryPath(Path.Combine(FullName, name));

        /// <summary>Creates the directory (and its parents) when missing; returns this path.</summary>
        public DirectoryPath EnsureCreated()
        {
            Directory.CreateDirectory(FullName);
            return this;
        }

        public DateTimeOffset GetCreationTime() => Directory.GetCreationTime(FullName);

        /// <summary>Files directly in the directory whose names match the pattern.</summary>
        public IEnumerable<FilePath> EnumerateFiles(string searchPattern)
            => Directory.EnumerateFiles(FullName, searchPattern).Select(x => new FilePath(x));

        /// <summary>Files in the directory and all its subdirectories whose names match the pattern.</summary>
        public IEnumerable<FilePath> EnumerateAllFiles(string searchPattern)
            => Directory.EnumerateFiles(FullName, searchPattern, SearchOption.AllDirectories).Select(x => new FilePath(x));

        public IEnumerable<DirectoryPath> EnumerateDirectories(string searchPattern)
            => Directory.EnumerateDirectories(FullName, searchPattern).Select(x => new DirectoryPath(x));

        /// <summary>Copies the directory's files and subdirectories into destination (replacing files there).</summary>
        public DestructiveDirectoryPath CopyTo(DestructiveDirectoryPath destination)
        {
            if (destination == null) throw new ArgumentNullException(nameof(destination));
            destination.EnsureCreated();
            foreach (var file in EnumerateFiles("*"))
            {
                file.CopyTo(destination.ChildFile(file.Name).AsDestructive());
            }

            foreach (var directory in EnumerateDirectories("*"))
            {
                directory.CopyTo(destination.ChildDirectory(directory.Name).AsDestructive());
            }

            return destination;
        }

        public bool Equals(DirectoryPath other) => other is not null && string.Equals(FullName, other.FullName, StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as DirectoryPath);

        public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(FullName);

        public static bool operator ==(DirectoryPath left, DirectoryPath right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(DirectoryPath left, DirectoryPath right) => !(left == right);
    }
}
