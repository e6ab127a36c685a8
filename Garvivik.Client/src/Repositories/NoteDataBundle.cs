/*
 * Two read-only pairs of one note and its attachment file list, identical in shape and differing
 * only in type; each constructor stores both references as passed, without null checks.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    public class NoteListDataBundle
    {
        public NoteListDataBundle(NoteData note, IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            Note = note;
            AttachmentFiles = attachmentFiles;
        }

        public NoteData Note { get; }

        public IReadOnlyList<AttachmentFileData> AttachmentFiles { get; }
    }

    public class NoteSearchDataBundle
    {
        public NoteSearchDataBundle(NoteData note, IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            Note = note;
            AttachmentFiles = attachmentFiles;
        }

        public NoteData Note { get; }

        public IReadOnlyList<AttachmentFileData> AttachmentFiles { get; }
    }
}
