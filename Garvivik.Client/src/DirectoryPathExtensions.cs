/*
 * Empties a directory by deleting its subdirectories, except names in an exclusion set, and then
 * its files. A failure does not stop the remaining deletions: each enumeration and each single
 * deletion runs under Safe, which ignores access-denied errors and logs any other exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mio;
using Mio.Destructive;

// ReSharper disable once CheckNamespace

namespace Garvivik.Client
{
    public static class DirectoryPathExtensions
    {
        public static void DeleteEntriesSafely(this DirectoryPath directory,
                                               HashSet<string>? excludedDirectories = null)
        {
            // Null means no subdirectory is kept.
            excludedDirectories ??= new HashSet<string>();
            Safe(() =>
            {
                // Exclusion matches a child directory's Name only, not a path, and files are never
                // excluded.
                foreach (var d in directory.EnumerateDirectories("*")
                                           .Where(x => !excludedDirectories.Contains(x.Name))
                                           .Select(x => x.AsDestructive()))
                    Safe(() => d.DeleteAll());
            });
            Safe(() =>
                 {
                     foreach (var f in directory.EnumerateFiles("*")
                                                .Select(x => x.AsDestructive()))
                         Safe(() => f.Delete());
                 });
        }

        private static void Safe([InstantHandle] Action action)
        {
            try
            {
                action();
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }
    }
}
