// Stand-in for Mio.Destructive.DestructiveDirectoryPath of the Mio path library (not served here):
// a directory path with the members that delete the directory or its entries.
using System;
using System.IO;

namespace Mio.Destructive
{
    public class DestructiveDirectoryPath : DirectoryPath
    {
        public DestructiveDirectoryPath(string path) : base(path)
        {
        }

        /// <summary>Deletes the directory with everything in it; a missing directory is not an error.</summary>
        public void Delete()
        {
            if (Directory.Exists(FullName)) Directory.Delete(FullName, true);
        }

        /// <summary>Same as Delete: the directory and all it holds.</summary>
        public void DeleteAll() => Delete();

        /// <summary>Deletes every file and subdirectory inside, keeping the directory itself.</summary>
        public void DeleteEntries()
        {
            if (!Directory.Exists(FullName)) return;
            foreach (var file in Directory.EnumerateFiles(FullName))
            {
                File.Delete(file);
            }

            foreach (var directory in Directory.EnumerateDirectories(FullName))
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
