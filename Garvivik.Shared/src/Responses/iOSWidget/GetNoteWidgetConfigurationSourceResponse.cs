/*
 * Source data for configuring the iOS note widget: notebooks, each listing notes with title and
 * summary, plus an IsUpdated flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.iOSWidget
{
    public class GetNoteWidgetConfigurationSourceResponse
    {
        /// <summary>
        /// Include forces Json.NET to write the flag even when false.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsUpdated { get; set; }
        /// <summary>
        /// Read-only lists; a consumer gets them only for reading.
        /// </summary>
        public IReadOnlyList<Notebook> Notebooks { get; set; }

        public class Notebook
        {
            public NotebookId NotebookId { get; set; }
            public string Name { get; set; }
            public IReadOnlyList<Note> Notes { get; set; }
        }

        public class Note
        {
            /// <summary>
            /// Not nullable here, unlike NoteInfo.NoteId in the note state reply.
            /// </summary>
            public NoteId NoteId { get; set; }
            public string Title { get; set; }
            public string Summary { get; set; }
        }
    }
}
