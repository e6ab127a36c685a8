/*
 * An attachment file held before it is stored, with its MIME type, a bitmap and a full-size image
 * path. The Union keys 0 to 2 let MessagePack serialize the interface as one of the three concrete
 * types.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Garvivik.Client.Logics.Procedures.Attachment;
using JetBrains.Annotations;
using MessagePack;
using Mio;

namespace Garvivik.Client.Droid.Attachment
{
    [Union(0, typeof(LoadedAttachmentFile))]
    [Union(1, typeof(PickedAttachmentFile))]
    [Union(2, typeof(CopiedAttachmentFile))]
    public interface IIntermediateAttachmentFile : IAttachmentFile
    {
        bool IsPreserved { get; }

        string MimeType { get; }

        Task<Bitmap> GetImageAsync(CancellationToken token);

        [NotNull]
        [ItemNotNull]
        Task<FilePath> GetFullSizeImageAsync(CancellationToken token);
    }
}
