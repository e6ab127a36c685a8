/*
 * Carries a notebook's folder, name and attributes in a synchronization request, keyed by a plain
 * NotebookId that NoteRequest refers to.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class NotebookRequest : SynchronizationRequestBase, IIdentifiable<NotebookId>
    {
        public NotebookId NotebookId { get; set; }
        NotebookId IIdentifiable<NotebookId>.ObjectId => NotebookId;
        public RequestProperty<NoteFolderId> NoteFolderId { get; set; }
        public RequestProperty<string> Name { get; set; }
        public RequestProperty<NotebookAttributes> Attributes { get; set; }
    }
}
