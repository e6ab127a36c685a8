namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Reports per-file outcomes of an upload, matched to the upload requests by Index.
    /// </summary>
    public class NotifyUploadCompletedResponse
    {
        public class FileUploadResult
        {
            public int Index { get; set; }
            /// <summary>
            /// Set when this file failed. AttachmentFileId and FileSize are nullable and may then
            /// be absent.
            /// </summary>
            public ErrorResponse Error { get; set; }
            public AttachmentFileId? AttachmentFileId { get; set; }
            public int? FileSize { get; set; }
        }
        public FileUploadResult[] Results { get; set; }

        /// <summary>
        /// Pro 向け。 Result が全て Success なら Used/Quota 合わせて参考に。
        /// Pro でない場合はいずれも 0 が入ってるので無視すること。
        /// </summary>
        public FileSize UsedSizeInMonth { get; set; }
        /// <summary>
        /// Pro 向け。 Result が全て Success なら Used/Quota 合わせて参考に。
        /// Pro でない場合はいずれも 0 が入ってるので無視すること。
        /// </summary>
        public FileSize QuotaSizeInMonth { get; set; }
    }
}
