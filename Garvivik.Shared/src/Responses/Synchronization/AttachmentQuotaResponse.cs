/*
 * Attachment quota and used size for the month, plus the next quota reset time.
 */
namespace Garvivik.Shared.Responses.Synchronization
{
    public class AttachmentQuotaResponse
    {
        public FileSize QuotaSizeInMonth { get; set; }
        public FileSize UsedSizeInMonth { get; set; }

        public JstServerDateTime NextQuotaResetDate { get; set; }
    }
}
