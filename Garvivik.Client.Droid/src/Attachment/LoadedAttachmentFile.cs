/*
 * Wraps an attachment list item as a MessagePack-serializable intermediate attachment that is
 * already preserved. IsPreserved is true, and the IAttachmentFile view exposes both the real id
 * and the attach time. Image access downloads the large-image file through the application's
 * attachment file operator, then either decodes it to a bitmap or returns its path for full-size
 * use. Copying to local storage is not supported for this kind. Equality and hashing use only
 * AttachmentFileId.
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
    /// Keys 0, 1, 3 and 4 are used and 2 is skipped; each key fixes a serialized position, so
    /// existing numbers must not be changed or reused.
    /// </summary>
    [MessagePackObject]
    public class LoadedAttachmentFile : IIntermediateAttachmentFile, IEquatable<LoadedAttachmentFile>
    {
        [Key(0)]
        [UsedImplicitly]
        public ClientAttachmentFileId AttachmentFileId { get; set; }

        /// <summary>
        /// Unlike CopiedAttachmentFile, interface callers here see the real id, not null.
        /// </summary>
        [IgnoreMember]
        ClientAttachmentFileId? IAttachmentFile.AttachmentFileId => AttachmentFileId;

        [Key(1)]
        [UsedImplicitly]
        public string Name { get; set; }

        [IgnoreMember]
        public bool IsPreserved => true;

        [Key(3)]
        [UsedImplicitly]
        public JstClientDateTime? AttachedAt { get; set; }

        [Key(4)]
        public string MimeType { get; set; }

        /// <summary>
        /// シリアライザー用です。
        /// </summary>
        [Obsolete("シリアライザー以外では使いません。", true)]
        [UsedImplicitly]
        public LoadedAttachmentFile()
        {
        }

        public LoadedAttachmentFile(AttachmentFileListItem item)
        {
            AttachmentFileId = item.AttachmentFileId;
            Name = item.Name;
            // The attach time is copied as is, so it stays null when the list item has none.
            AttachedAt = item.AttachedAt;
            MimeType = item.MimeType;
        }

        public async System.Threading.Tasks.Task<Android.Graphics.Bitmap> GetImageAsync(
            System.Threading.CancellationToken token)
        {
            // The token is polled before the download, after it, and after decoding; it is never
            // passed on, so cancellation discards the result and returns null rather than
            // throwing.
            if (token.IsCancellationRequested)
            {
                return default;
            }

            var filePath = await GarvivikApplication.Current.AttachmentFileOperator.GetOrDownloadAsync(
                AttachmentFileId,
                DownloadingAttachmentFileType.LargeImage);
            if (filePath == null)
            {
                return null;
            }

            if (token.IsCancellationRequested)
            {
                return default;
            }

            // Decoding is awaited directly instead of through Task.Run, so its synchronous part
            // runs on the calling context.
            var image = await filePath.LoadBitmapAsync(true);
            if (token.IsCancellationRequested)
            {
                return default;
            }

            return image;
        }

        /// <summary>
        /// This is not an async method, so the exception is thrown at the call itself, before any
        /// Task exists.
        /// </summary>
        public System.Threading.Tasks.Task<AdditionalAttachmentFileInfo> CopyToLocalStorage()
            => throw new NotSupportedException();

        /// <summary>
        /// デバッグ用の文字列を返します。
        /// </summary>
        public override string ToString()
            => $"{nameof(LoadedAttachmentFile)}: {AttachmentFileId}";

        /// <summary>
        /// オリジナルサイズの画像のパスを返します。
        /// </summary>
        /// <returns>画像のパス。ダウンロードに失敗したなら <c>null</c>。</returns>
        public System.Threading.Tasks.Task<FilePath?> GetFullSizeImageAsync(System.Threading.CancellationToken token)
        {
            // Cancellation is checked only before the download; once it has started, the
            // operator's task is returned unchanged.
            if (token.IsCancellationRequested)
            {
                return System.Threading.Tasks.Task.FromResult<FilePath?>(null);
            }

            return GarvivikApplication.Current.AttachmentFileOperator.GetOrDownloadAsync(
                AttachmentFileId,
                DownloadingAttachmentFileType.LargeImage);
        }

        #region 等値性の実装

        public bool Equals(LoadedAttachmentFile other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Only the id decides equality; Name, AttachedAt and MimeType are ignored.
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

            // Requiring the exact runtime type keeps a derived instance from ever equalling this
            // one.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((LoadedAttachmentFile)obj);
        }

        /// <summary>
        /// Hashing matches Equals by using only the id.
        /// </summary>
        public override int GetHashCode()
            => AttachmentFileId.GetHashCode();

        #endregion
    }
}
