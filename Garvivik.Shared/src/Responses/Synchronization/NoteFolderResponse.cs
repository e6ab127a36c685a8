/*
 * Describes a note folder by name and attributes; notebooks point to it through NoteFolderId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class NoteFolderResponse: SynchronizationResponseBase, IIdentifiable<NoteFolderId>
    {
        public NoteFolderId NoteFolderId { get; set; }
        public string Name { get; set; }
        public NoteFolderAttributes Attributes { get; set; }

        NoteFolderId IIdentifiable<NoteFolderId>.ObjectId => NoteFolderId;
    }
}
