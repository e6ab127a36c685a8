/*
 * Holds two immutable views of attachment data: a record of an attachment's MIME type, image size
 * and outbox file name, and a list item that reads its values from a wrapped AttachmentFileData.
 */
using System.Collections.Immutable;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Attachment
{
    public class AdditionalAttachmentFileInfo
    {
        /// <summary>
        /// MIMEタイプ
        /// </summary>
        public string MimeType { get; }

        /// <summary>
        /// 画像幅
        /// </summary>
        public int ImageWidth { get; }

        /// <summary>
        /// 画像高さ
        /// </summary>
        public int ImageHeight { get; }

        /// <summary>
        /// ファイルのパス
        /// </summary>
        public string OutboxFileName { get; }

        /// <summary>
        /// The constructor only stores its arguments and does no checks, so null strings or
        /// negative sizes are kept as given.
        /// </summary>
        public AdditionalAttachmentFileInfo(string mimeType, int imageWidth, int imageHeight, string outboxFileName)
        {
            MimeType = mimeType;
            ImageWidth = imageWidth;
            ImageHeight = imageHeight;
            OutboxFileName = outboxFileName;
        }
    }

    public class AttachmentFileListItem
    {
        /// <summary>
        /// Each property below reads from this object when accessed; no values are copied at
        /// construction.
        /// </summary>
        private readonly AttachmentFileData _data;
        public ClientAttachmentFileId AttachmentFileId => _data.AttachmentFileId;
        /// <summary>
        /// A null name is returned as an empty string.
        /// </summary>
        public string Name => _data.Name ?? "";
        public string MimeType => _data.MimeType;
        /// <summary>
        /// Width and height stay nullable here, unlike the int values in
        /// AdditionalAttachmentFileInfo.
        /// </summary>
        public int? ImageWidth => _data.ImageWidth;
        public int? ImageHeight => _data.ImageHeight;
        public JstClientDateTime? AttachedAt => _data.ClientAttachedAt;

        public AttachmentFileListItem(AttachmentFileData attachmentFile)
        {
            _data = attachmentFile;
        }
    }
}
