/*
 * Holds one notebook, linking it to its parent folder by NoteFolderId and giving it a name and
 * attributes; NoteData rows refer back through NotebookId.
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
    public class NotebookData : UserDataObjectBase
    {
        [NotNull]
        public ClientNotebookId NotebookId { get; set; }

        [NotNull]
        public ClientNoteFolderId NoteFolderId { get; set; }

        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public NotebookAttributes Attributes { get; set; }

        public override string ToString()
        {
            // Only NotebookId is printed, so notebooks with the same name print different strings
            // as long as their ids differ.
            return $"Notebook({string.Join(", ", new object?[] { NotebookId })})";
        }

        public NotebookData ShallowClone()
        {
            return (NotebookData)MemberwiseClone();
        }
    }
}
