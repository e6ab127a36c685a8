/*
 * Gives the migrator access to v1 shared preferences. It can read a named preferences set as a
 * dictionary, for the invoke request, or pack a preferences file into an in-memory zip, for error
 * reports.
 */
using Garvivik.Shared.Linq;
using Garvivik.Shared.Serialization;
using Mio;
using Mio.Destructive;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Android.Content;
using static Android.App.Application;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    public class SharedPreferencesBridge
    {
        /// <summary>
        /// The name is given without its file extension. If the preferences object or its values
        /// are null, an empty dictionary is returned.
        /// </summary>
        public static Dictionary<string, object> GetAllValues(string sharedPreferencesName)
        {
            var @object = Android.App.Application.Context.GetSharedPreferences(sharedPreferencesName, FileCreationMode.Private);

            return
                @object
                ?.All
                ?.ToDictionary()
                ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Throws if the path is null or the file does not exist. Otherwise it returns a zip
        /// containing a single entry named after the file.
        /// </summary>
        public static byte[] ArchiveFile(FilePath filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            if (!filePath.Exists())
            {
                throw new FileNotFoundException("SharedPreferences ファイルが見つからなかった", filePath.AsDestructive().FullName);
            }

            using (var stream = new MemoryStream())
            {
                // leaveOpen keeps the memory stream usable after the archive is disposed.
                // Disposing the archive writes the zip's central directory, so ToArray returns a
                // complete zip.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
                {
                    using (var destination = archive.CreateEntry(filePath.Name).Open())
                    using (var source = filePath.OpenRead(FileShare.Read, 4096, FileOptions.Asynchronous))
                        source.CopyTo(destination);
                }

                return stream.ToArray();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
