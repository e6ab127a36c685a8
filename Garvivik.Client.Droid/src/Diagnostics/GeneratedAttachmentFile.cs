/*
 * Produces a diagnostic attachment whose content is a freshly generated random bitmap, not a user
 * file. CopyToLocalStorage runs on the UI dispatcher, builds the bitmap with RandomImageGenerator,
 * encodes it as JPEG or PNG into a new file in the attachment outbox directory, and returns the
 * MIME type, pixel size and file name. The identity members report no stored id, position zero,
 * not preserved and no attach time.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Webkit;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Debug;
using Garvivik.Shared;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Droid.Diagnostics
{
    public class GeneratedAttachmentFile : IAttachmentFile
    {
        private readonly int _width;
        private readonly int _height;
        private readonly GenerateImageType _imageType;

        public ClientAttachmentFileId? AttachmentFileId => null;
        public string Name { get; }
        public int Position => 0;
        public bool IsPreserved => false;
        public JstClientDateTime? AttachedAt => null;

        public GeneratedAttachmentFile(int width, int height, GenerateImageType imageType)
        {
            _width = width;
            _height = height;
            _imageType = imageType;
            // The display name combines a millisecond timestamp with a GUID, so two files made in
            // the same millisecond still get distinct names.
            Name = $"GeneratedImage_{DateTime.Now:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}";
        }

        public Task<AdditionalAttachmentFileInfo> CopyToLocalStorage()
        {
            return UIDispatcher.DispatchTaskAsync(() =>
            {
                // The stored file name is a separate GUID, unrelated to Name; only the extension
                // chosen below is appended.
                var fileName = Guid.NewGuid().ToString("N");
                int width;
                int height;
                FilePath filePath;
                using (var bitmap = RandomImageGenerator.Generate(_width, _height))
                {
                    Action<Stream> write;
                    switch (_imageType)
                    {
                        case GenerateImageType.Jpeg:
                            fileName += ".jpg";
                            write = stream => bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                            break;
                        case GenerateImageType.Png:
                            fileName += ".png";
                            // PNG is lossless, so Compress ignores the quality argument 0 here;
                            // JPEG above uses quality 90.
                            write = stream => bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    filePath = AttachmentFileOperator.OutboxDirPath.EnsureCreated().ChildFile(fileName);
                    using (var stream = filePath.AsDestructive().OpenWrite(FileShare.Read, 4096, FileOptions.Asynchronous))
                    {
                        write(stream);
                    }
                    // Width and height are read inside the using block, before the bitmap is
                    // disposed.
                    width = bitmap.Width;
                    height = bitmap.Height;
                }
                // The MIME type comes from the extension just chosen, e.g. a name ending in .png
                // gives png and then image/png.
                var extension = MimeTypeMap.GetFileExtensionFromUrl(filePath.AsDestructive().FullName);
                var mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
                return new AdditionalAttachmentFileInfo(mimeType, width, height, fileName);
            }, false);
        }
    }
}
