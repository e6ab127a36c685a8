/*
 * Represents an image the user picked, by the path of its local copy and its MIME type, serialized
 * with MessagePack under keys 0 to 2. GetImageAsync and GetFullSizeImageAsync read the file in the
 * background and yield null rather than fail. CopyToLocalStorage loads the image for its
 * dimensions and then copies the file into the outbox. Identity is the serialized UniqueId, not
 * the path, so equality and hashing survive a round trip.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Mio;
using Mio.Destructive;
using Garvivik.Client.Droid;
using MessagePack;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Attachment
{
    [MessagePackObject]
    public class PickedAttachmentFile : IIntermediateAttachmentFile, IEquatable<PickedAttachmentFile>
    {
        [Key(0)] public string FilePath { get; set; }
        [Key(1)] public string MimeType { get; set; }

        /// <summary>
        /// These members return constants for a file that has no attachment ID yet, and they are
        /// not serialized.
        /// </summary>
        [IgnoreMember] public ClientAttachmentFileId? AttachmentFileId => null;
        [IgnoreMember] public string Name => "";
        [IgnoreMember] public bool IsPreserved => false;
        [IgnoreMember] public JstClientDateTime? AttachedAt => null;

        /// <summary>
        /// A new Guid per constructed instance; deserialization restores the stored value, so two
        /// pickings of the same path are never equal.
        /// </summary>
        [Key(2)] public System.Guid UniqueId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Marked obsolete as an error, so any direct call fails to compile.
        /// </summary>
        [UsedImplicitly, Obsolete("シリアライザー以外では使いません。", true)]
        public PickedAttachmentFile()
        {
        }

        public PickedAttachmentFile(FilePath filePath, string mimeType)
        {
            // Stores the full path as a plain string so that it serializes as key 0.
            FilePath = filePath.AsDestructive().FullName;
            MimeType = mimeType;
        }

        public Task<Bitmap> GetImageAsync(CancellationToken token)
        {
            // Cancellation is checked before starting and after each slow step; these checks, an
            // empty path, a missing file and any exception all end in a null result, never a
            // faulted or cancelled task.
            if (token.IsCancellationRequested) return Task.FromResult<Bitmap>(null);

            return Task.Run(
                async () =>
                {
                    try
                    {
                        if (string.IsNullOrEmpty(FilePath)) return null;

                        if (token.IsCancellationRequested) return null;
                        var path = new FilePath(FilePath);

                        if (!path.Exists()) return null;
                        if (token.IsCancellationRequested) return null;

                        var bitmap = await path.LoadBitmapAsync(true);
                        if (token.IsCancellationRequested) return null;

                        return bitmap;
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn($"{FilePath} の画像読み込みに失敗しました。{ex}");
                        return null;
                    }
                });
        }

        public async Task<AdditionalAttachmentFileInfo> CopyToLocalStorage()
        {
            // Loading the bitmap first both proves the file is a readable image and supplies the
            // width and height returned below.
            var image = await GetImageAsync(CancellationToken.None);

            if (image == null) throw new InvalidOperationException("画像の読み込みに失敗したため、保存に失敗しました。");

            // The local name is a 17-digit timestamp, an underscore and 32 hex digits, so names
            // order by time and do not repeat.
            var localFileName = $"{GarvivikApplication.Current.Clock.RealNow().DateTimeOffset:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}";
            await Task.Run(
                () => { new FilePath(FilePath).CopyTo(AttachmentFileOperator.OutboxDirPath.ChildFile(localFileName).AsDestructive()); }
            );

            return new AdditionalAttachmentFileInfo(MimeType, image.Width, image.Height, localFileName);
        }

        [SuppressMessage("ReSharper", "UseStringInterpolation")]
        public override string ToString()
        {
            return "PickedAttachmentFile: " + FilePath;
        }

        public Task<FilePath> GetFullSizeImageAsync(CancellationToken token)
        {
            // Unlike GetImageAsync, this checks the token only at call time and returns the path
            // without reading the image.
            if (token.IsCancellationRequested) return Task.FromResult<FilePath>(null);

            return Task.Run(
                () =>
                {
                    if (string.IsNullOrEmpty(FilePath)) return null;

                    var path = new FilePath(FilePath);
                    if (!path.Exists()) return null;

                    return path;
                });
        }

        public bool Equals(PickedAttachmentFile other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return UniqueId.Equals(other.UniqueId);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so a subclass instance never equals a
            // PickedAttachmentFile.
            if (obj.GetType() != GetType()) return false;
            return Equals((PickedAttachmentFile) obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same Guid that Equals compares, which keeps the two consistent.
            return UniqueId.GetHashCode();
        }
    }
}
