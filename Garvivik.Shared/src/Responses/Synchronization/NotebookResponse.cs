/*
 * Describes a notebook with its folder, name and attributes; notes refer to it through NotebookId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class NotebookResponse: SynchronizationResponseBase, IIdentifiable<NotebookId>
    {
        public NotebookId NotebookId { get; set; }
        public NoteFolderId NoteFolderId { get; set; }
        public string Name { get; set; }
        public NotebookAttributes Attributes { get; set; }

        NotebookId IIdentifiable<NotebookId>.ObjectId => NotebookId;
    }
}
