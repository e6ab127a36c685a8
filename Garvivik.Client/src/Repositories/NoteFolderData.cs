/*
 * Holds one note folder with its name and attributes; NotebookData points to a folder through
 * NoteFolderId, giving the chain folder, notebook, note.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class NoteFolderData : UserDataObjectBase
    {
        [NotNull]
        public ClientNoteFolderId NoteFolderId { get; set; }

        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public NoteFolderAttributes Attributes { get; set; }

        public override string ToString()
        {
            return $"NoteFolder({string.Join(", ", new object?[] { NoteFolderId })})";
        }

        /// <summary>
        /// Shallow copy, so the Attributes object stays shared with the original.
        /// </summary>
        public NoteFolderData ShallowClone()
        {
            return (NoteFolderData)MemberwiseClone();
        }
    }
}
