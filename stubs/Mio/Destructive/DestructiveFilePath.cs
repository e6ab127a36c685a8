// Stand-in for Mio.Destructive.DestructiveFilePath of the Mio path library (not served here): a
// file path with the members that write, move or delete the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Mio.Destructive
{
    public class DestructiveFilePath : FilePath
    {
        public DestructiveFilePath(string path) : base(path)
        {
        }

        /// <summary>Deletes the file; a missing file is not an error.</summary>
        public void Delete() => File.Delete(FullName);

        /// <summary>Replaces the file's content with bytes, creating the directory when missing.</summary>
        public async Task WriteAsync(byte[] bytes, CancellationToken cancellationToken = default)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FullName));
            await File.WriteAllBytesAsync(FullName, bytes, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>Replaces the file's content with bytes, creating the directory when missing.</summary>
        public void Write(byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FullName));
            File.WriteAllBytes(FullName, bytes);
        }

        /// <summary>Replaces the file's content with UTF-8 text.</summary>
        public void Write(string text) => Write(System.Text.Encoding.UTF8.GetBytes(text));

        /// <summary>The whole content of the file.</summary>
        public Task<byte[]> ReadContentsAsync(CancellationToken cancellationToken = default)
            => File.ReadAllBytesAsync(FullName, cancellationToken);

        /// <summary>Appends text to the file, creating it when missing.</summary>
        public void Append(string text) => File.AppendAllText(FullName, text);

        /// <summary>Appends each text as a line, creating the file when missing.</summary>
        public void Append(IEnumerable<string> lines) => File.AppendAllLines(FullName, lines);

        /// <summary>Opens the file for writing from its start, creating it when missing (an existing file is not emptied).</summary>
        public FileStream OpenWrite(FileShare share, int bufferSize, FileOptions options)
            => new FileStream(FullName, FileMode.OpenOrCreate, FileAccess.Write, share, bufferSize, options);

        /// <summary>Creates the file, or empties an existing one, and opens it for writing.</summary>
        public FileStream Create(FileShare share, int bufferSize, FileOptions options)
            => new FileStream(FullName, FileMode.Create, FileAccess.Write, share, bufferSize, options);

        /// <summary>Moves the file to destination (replacing it).</summary>
        public DestructiveFilePath MoveTo(DestructiveFilePath destination)
        {
            if (destination == null) throw new ArgumentNullException(nameof(destination));
            File.Move(FullName, destination.FullName, true);
            return destination;
        }
    }
}
