using Garvivik.Client.Repositories;
using Garvivik.Shared;
using JetBrains.Annotations;
using Garvivik.Client.DependencyResolver;
using Garvivik.Client.Logics.Procedures.Miscellaneous.Exif;
using Mio.IO;
using static Mio.PathUtils;
using System.Threading.Tasks;
using Kist;
using Garvivik.Client.Repositories.Models.Calendar;

namespace Garvivik.Client.Logics.Procedures.Attachment
{
    public interface IAttachmentFile
    {
        /// <summary>
        /// Null until the file is stored as an attachment.
        /// </summary>
        ClientAttachmentFileId? AttachmentFileId { get; }
        string Name { get; }
        JstClientDateTime? AttachedAt { get; }

        /// <summary>
        /// Never returns a null task; await it for the copied file's details.
        /// </summary>
        [NotNull] Task<AdditionalAttachmentFileInfo> CopyToLocalStorage();
    }
}
