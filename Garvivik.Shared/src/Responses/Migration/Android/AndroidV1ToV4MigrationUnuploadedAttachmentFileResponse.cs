/*
 * One attachment file not yet uploaded during Android migration: its AncientId and
 * AdditionalInformationKey strings plus client-side attached, created and updated times.
 */
namespace Garvivik.Shared.Responses.Migration.Android
{
    public class AndroidV1ToV4MigrationUnuploadedAttachmentFileResponse
    {
        public string AncientId { get; set; }
        public string AdditionalInformationKey { get; set; }
        public JstClientDateTime ClientAttachedAt { get; set; }
        public JstClientDateTime ClientCreatedAt { get; set; }
        public JstClientDateTime ClientUpdatedAt { get; set; }
        /// <summary>
        /// Nullable, unlike the other three client times.
        /// </summary>
        public JstClientDateTime? ClientDeletedAt { get; set; }
    }
}
