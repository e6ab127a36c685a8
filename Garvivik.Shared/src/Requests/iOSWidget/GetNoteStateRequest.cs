/*
 * Lower-case property names are serialized as written; noteId is nullable.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.iOSWidget
{

    public class GetNoteStateRequest
    {
        public bool forceAll { get; set; }

        public NoteId? noteId { get; set; }
    }
}
