// Stand-in for Mio.FileSystemPath of the Mio path library (not served here): what file and
// directory paths share, so code can take either one.
using System;
using System.IO;

namespace Mio
{
    public abstract class FileSystemPath
    {
        protected FileSystemPath(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            FullName = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
        }

        public string FullName { get; }

        /// <summary>The last part of the path (a file name with its extension).</summary>
        public string Name => Path.GetFileName(FullName);

        public abstract bool Exists();

        /// <summary>True when this path lies inside directory (at any depth).</summary>
        public bool IsDescendantOf(DirectoryPath directory)
        {
            if (directory == null) throw new ArgumentNullException(nameof(directory));
            var prefix = directory.FullName.EndsWith(Path.DirectorySeparatorChar)
                ? directory.FullName
                : directory.FullName + Path.DirectorySeparatorChar;
            return FullName.StartsWith(prefix, StringComparison.Ordinal);
        }

        public override string ToString() => FullName;
    }
}
