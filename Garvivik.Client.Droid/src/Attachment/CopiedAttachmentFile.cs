/*
 * Wraps an attachment list item as a MessagePack-serializable intermediate attachment that is not
 * yet preserved. Through the IAttachmentFile interface it reports no attachment id, no attach time
 * and IsPreserved false, while its own public id property is still used for downloads.
 * GetImageAsync and GetFullSizeImageAsync both fetch the large-image file through the
 * application's attachment file operator. CopyToLocalStorage downloads the same file, clones it,
 * and packages the clone's name with the stored MIME type and dimensions. Equality and hashing
 * depend only on AttachmentFileId.
 */
#nullable disable

using System;
using Android.Media;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared;
using MessagePack;
using Mio;

namespace Garvivik.Client.Droid.Attachment
{
    /// <summary>
    /// The Key numbers fix each member's position in the serialized data, so renumbering or reusing
    /// a key changes how already serialized instances are read.
    /// </summary>
    [MessagePackObject]
    public class CopiedAttachmentFile : IIntermediateAttachmentFile, IEquatable<CopiedAttachmentFile>
    {
        [Key(0)]
        [UsedImplicitly]
        public ClientAttachmentFileId AttachmentFileId { get; set; }

        /// <summary>
        /// The explicit interface implementation makes IAttachmentFile callers see null, while the
        /// public property of the same name still holds the real id used for downloads and
        /// equality.
        /// </summary>
        [IgnoreMember]
        ClientAttachmentFileId? IAttachmentFile.AttachmentFileId => null;

        [Key(1)]
        [UsedImplicitly]
        public string Name { get; set; }

        [IgnoreMember]
        public bool IsPreserved => false;

        [IgnoreMember]
        public JstClientDateTime? AttachedAt => null;

        [Key(2)]
        public string MimeType { get; set; }

        [Key(3)]
        public int ImageWidth { get; set; }

        [Key(4)]
        public int ImageHeight { get; set; }

        /// <summary>
        /// シリアライザー用です。
        /// </summary>
        [Obsolete("シリアライザー以外では使いません。", true)]
        [UsedImplicitly]
        public CopiedAttachmentFile()
        {
        }

        public CopiedAttachmentFile(AttachmentFileListItem item)
        {
            AttachmentFileId = item.AttachmentFileId;
            Name = item.Name;
            MimeType = item.MimeType;
            // A missing size from the list item is stored as 1, not 0; for example, an item with
            // ImageWidth null and ImageHeight 480 gives 1 × 480, and these values later go into
            // AdditionalAttachmentFileInfo.
            ImageWidth = item.ImageWidth ?? 1;
            ImageHeight = item.ImageHeight ?? 1;
        }

        public async System.Threading.Tasks.Task<Android.Graphics.Bitmap> GetImageAsync(
            System.Threading.CancellationToken token)
        {
            // The token is only polled, never passed to the download or decode, so those run to
            // completion. Cancellation before the download, after it, or after decoding yields
            // null instead of an exception.
            if (token.IsCancellationRequested)
            {
                return default;
            }

            var filePath = await GarvivikApplication.Current.AttachmentFileOperator.GetOrDownloadAsync(
                AttachmentFileId,
                DownloadingAttachmentFileType.LargeImage);
            // A null path from the operator means no file was obtained, and the caller gets null
            // just as for cancellation.
            if (filePath == null)
            {
                return null;
            }

            if (token.IsCancellationRequested)
            {
                return default;
            }

            // Task.Run moves the bitmap decoding onto the thread pool; the lambda returns
            // LoadBitmapAsync's task, which Task.Run unwraps, so the awaited value is the bitmap
            // itself.
            var image = await System.Threading.Tasks.Task.Run(
                () => filePath.LoadBitmapAsync(true));
            if (token.IsCancellationRequested)
            {
                return default;
            }

            return image;
        }

        /// <summary>
        /// キャッシュにアップロードされていないファイルを、ローカルストレージにコピーします。
        /// </summary>
        public async System.Threading.Tasks.Task<AdditionalAttachmentFileInfo> CopyToLocalStorage()
        {
            // Both the download and the clone run inside one thread-pool task, and the info built
            // there becomes the method's result.
            var fileInfo = await System.Threading.Tasks.Task.Run(async () =>
            {
                var sourceFilePath = await GarvivikApplication.Current.AttachmentFileOperator.GetOrDownloadAsync(
                    AttachmentFileId,
                    DownloadingAttachmentFileType.LargeImage);
                // This assertion is only evaluated in debug builds.
                System.Diagnostics.Debug.Assert(sourceFilePath != null);

                // Only the clone's Name is kept; MimeType, ImageWidth and ImageHeight come from
                // this object, not from the cloned file.
                var additionalFilePath = GarvivikApplication.Current.AttachmentFileOperator.Clone(sourceFilePath);
                return new AdditionalAttachmentFileInfo(MimeType, ImageWidth, ImageHeight, additionalFilePath.Name);
            });

            return fileInfo;
        }

        /// <summary>
        /// デバッグ用の文字列を返します。
        /// </summary>
        public override string ToString()
            => $"{nameof(CopiedAttachmentFile)}: {AttachmentFileId}";

        public System.Threading.Tasks.Task<FilePath?> GetFullSizeImageAsync(System.Threading.CancellationToken token)
        {
            // Cancellation is checked only once, before the download starts; a cancelled token
            // gives an already completed task with null.
            if (token.IsCancellationRequested)
            {
                return System.Threading.Tasks.Task.FromResult<FilePath?>(null);
            }

            return GarvivikApplication.Current.AttachmentFileOperator.GetOrDownloadAsync(
                AttachmentFileId,
                DownloadingAttachmentFileType.LargeImage);
        }

        #region 等値性の実装

        public bool Equals(CopiedAttachmentFile other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Name, MimeType and the image size play no part in equality, so two copies of the
            // same attachment id compare equal.
            return AttachmentFileId.Equals(other.AttachmentFileId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime type is compared, so an instance of a derived type never equals a
            // CopiedAttachmentFile, even with the same id.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((CopiedAttachmentFile)obj);
        }

        /// <summary>
        /// The hash uses the same single field as Equals, so equal objects hash alike.
        /// </summary>
        public override int GetHashCode()
            => AttachmentFileId.GetHashCode();

        #endregion
    }
}
