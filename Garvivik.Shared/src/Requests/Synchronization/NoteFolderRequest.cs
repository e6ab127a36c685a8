/*
 * Carries a note folder's name and attributes in a synchronization request, keyed by a plain
 * NoteFolderId that NotebookRequest refers to.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class NoteFolderRequest : SynchronizationRequestBase, IIdentifiable<NoteFolderId>
    {
        public NoteFolderId NoteFolderId { get; set; }
        NoteFolderId IIdentifiable<NoteFolderId>.ObjectId => NoteFolderId;
        public RequestProperty<string> Name { get; set; }
        public RequestProperty<NoteFolderAttributes> Attributes { get; set; }
    }
}
