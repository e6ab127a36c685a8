namespace Garvivik.Client.Droid.Attachment
{
    public static class IntermediateAttachmentFileExtensions
    {
        /// <summary>
        /// Two files are the same item when they stand for the same stored attachment (same id);
        /// a file not stored yet is the same item only as an equal file.
        /// </summary>
        public static bool IsSameItem(this IIntermediateAttachmentFile source, IIntermediateAttachmentFile other)
            => source.AttachmentFileId != null
                ? source.AttachmentFileId.Equals(other.AttachmentFileId)
                : source.Equals(other);
    }
}
