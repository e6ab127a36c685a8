/*
 * A file to attach: an optional client id, a name, an optional attach time, and a NotNull task
 * that copies it into local storage.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using JetBrains.Annotations;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.Attachment
{
    public interface IAttachmentFile
    {
        ClientAttachmentFileId? AttachmentFileId { get; }
        string Name { get; }
        JstClientDateTime? AttachedAt { get; }

        [NotNull] Task<AdditionalAttachmentFileInfo> CopyToLocalStorage();
    }
}
