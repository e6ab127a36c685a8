/*
 * Extracts every entry of a zip archive beneath a destination directory, creating parent
 * directories as needed and overwriting files that already exist.
 */
using Mio;
using Mio.Destructive;
using System;
using System.IO;
using System.IO.Compression;

namespace Garvivik.Client.Infrastructures
{
    public static class ArchiveHelper
    {
        public static void ExtractZip(this ZipArchive zip, DirectoryPath destinationDirectory)
        {
            foreach (var entry in zip.Entries)
            {
                var fullName = entry.FullName;
                // On platforms whose separator is not a backslash, backslashes in entry names
                // become path separators, so an entry named a\b.txt lands as b.txt inside
                // subdirectory a.
                if (Path.DirectorySeparatorChar != '\\')
                {
                    fullName = fullName.Replace('\\', Path.DirectorySeparatorChar);
                }

                var filePath = destinationDirectory.ChildFile(fullName);
                // An entry such as ../x resolves outside the destination and aborts the whole
                // extraction with IOException; entries extracted before it stay on disk.
                if (!filePath.IsDescendantOf(destinationDirectory)) throw new IOException();

                filePath.Parent.EnsureCreated();

                // Names ending in '/' are directory entries and are not written as files.
                if (!fullName.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    entry.ExtractToFile(filePath.AsDestructive().FullName, true);
                }

            }
        }
    }
}
