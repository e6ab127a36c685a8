/*
 * Exercises note creation, search, update and validation through NoteEdit, NoteSearch and NoteList
 * on the inbox notebook. The first test creates a note with a null id, finds it by search, and
 * updates it with the found note's id. It then reads the note by id and by notebook. The second
 * test shows that a refused title leaves nothing searchable.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Note;
using Garvivik.Shared;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class NoteTests : IClassFixture<PlannerApp>
    {
        /// <summary>
        /// Text-element helper for the search and list classes. It cuts by UTF-16 characters and
        /// clamps the length to what remains after startElement. For example, an input of length 5
        /// with start 2 and maximum 10 returns 3 characters.
        /// </summary>
        private class TextElements : IMultibyteStringHelper
        {
            public string SubstringByTextElements(string input, int startElement, int maximumLength) =>
                input.Substring(startElement, Math.Min(maximumLength, input.Length - startElement));
        }

        private static NoteEdit.Input Input(string title, string body) => new NoteEdit.Input(title, "Title", body, "Body");

        [Fact]
        public async Task Note_written_in_the_inbox_notebook_is_found_by_search_and_its_edit_is_read_back()
        {
            var notebook = GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxNotebookId;
            var edit = new NoteEdit();
            Assert.True((await edit.CreateOrUpdateAsync(null, Input("Trip", "Pack the tent"), notebook, Array.Empty<IAttachmentFile>())).IsSucceeded);

            // The query word appears only in the body, so the match is found through the body
            // text.
            var found = Assert.Single(new NoteSearch(new TextElements()).GetNotesByQuery("tent", true));
            Assert.Equal("Trip", found.Note.Title);

            Assert.True((await edit.CreateOrUpdateAsync(found.Note.NoteId, Input("", "Pack the stove"), notebook, Array.Empty<IAttachmentFile>())).IsSucceeded);
            var note = edit.GetById(found.Note.NoteId).Note;
            Assert.Equal("Pack the stove", note.Body);
            // An emptied title falls back to the default name, so the note stays visible.
            Assert.Equal("ノート", note.Title);
            // The notebook lists exactly the one edited note, so the update did not create a
            // second note.
            Assert.Equal(new[] { note.NoteId }, new NoteList(new TextElements()).GetNotesByNotebookId(notebook).Select(x => x.Note.NoteId));
        }

        [Fact]
        public async Task Title_with_a_line_break_is_refused_and_nothing_is_stored()
        {
            var notebook = GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxNotebookId;
            var result = await new NoteEdit().CreateOrUpdateAsync(null, Input("two\nlines", "x"), notebook, Array.Empty<IAttachmentFile>());
            Assert.False(result.IsSucceeded);
            // Searching for a word from the refused title finds nothing, so the failed call stored
            // no partial note.
            Assert.Empty(new NoteSearch(new TextElements()).GetNotesByQuery("two", true));
        }
    }
}
