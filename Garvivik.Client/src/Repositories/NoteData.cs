/*
 * Holds one note inside a notebook: its creator, title, a TitleFurigana string, body, optional
 * attachment set and the ModifiedAt time.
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
    public class NoteData : UserDataObjectBase
    {
        [NotNull]
        public ClientNoteId NoteId { get; set; }

        [NotNull]
        public ClientNotebookId NotebookId { get; set; }

        [NotNull]
        public UserId CreatorUserId { get; set; }

        /// <summary>
        /// Title, TitleFurigana and Body are non-nullable strings that start null on a new object,
        /// so all three must be assigned before the note is used.
        /// </summary>
        [NotNull]
        public string Title { get; set; }

        [NotNull]
        public string TitleFurigana { get; set; }

        [NotNull]
        public string Body { get; set; }

        public ClientAttachmentFileSetId? AttachmentFileSetId { get; set; }

        /// <summary>
        /// Nothing in this class updates ModifiedAt when Title or Body change; the writer has to
        /// set it.
        /// </summary>
        [NotNull]
        public JstClientDateTime ModifiedAt { get; set; }

        public override string ToString()
        {
            return $"Note({string.Join(", ", new object?[] { NoteId })})";
        }

        public NoteData ShallowClone()
        {
            return (NoteData)MemberwiseClone();
        }
    }
}
