/*
 * Wraps a stored note and its image attachments as one row of a note list, exposing id, title and
 * body straight from the note. The date shown is picked when it is asked for, so a change of sort
 * preference shows up on the next redraw. Two factory overloads turn list results or search
 * results into fully built arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Note;

namespace Garvivik.Client.Droid.ViewModels
{
    public class NoteListViewItem
    {
        private readonly Repositories.NoteData _data;

        public ClientNoteId Id => _data.NoteId;

        public string Title => _data.Title;

        public string Body => _data.Body;

        public IReadOnlyList<AttachmentFileListItem> Images { get; }

        public NoteListViewItem(Repositories.NoteData data, IReadOnlyList<AttachmentFileListItem> images)
        {
            _data = data;
            Images = images;
        }

        public string GetDateString()
        {
            // Read on every call rather than cached: UpdatedAt shows the modified time, and any
            // other sort type falls back to the client creation time.
            var sortType = GarvivikApplication.Current.UserContext.UserAppPreference.NoteSortType.Value;
            if (sortType == Shared.NoteSortType.UpdatedAt)
            {
                return _data.ModifiedAtString();
            }

            return _data.ClientCreatedAtString();
        }

        /// <summary>
        /// ToArray runs the projection once, so repeated enumeration does not rebuild the rows.
        /// </summary>
        public static IReadOnlyList<NoteListViewItem> CreateItems(
            IEnumerable<NoteListItem> items)
            => items
                .Select(x => new NoteListViewItem(x.Note, x.Images))
                .ToArray();

        public static IReadOnlyList<NoteListViewItem> CreateItems(
            IEnumerable<NoteSearchItem> items)
            => items
                .Select(x => new NoteListViewItem(x.Note, x.Images))
                .ToArray();
    }
}
