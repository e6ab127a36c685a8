/*
 * Describes one diary entry for synchronization: its diarybook, creator, date, body text and an
 * optional attachment set.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class DiaryResponse: SynchronizationResponseBase, IIdentifiable<DiaryId>
    {
        public DiaryId DiaryId { get; set; }
        public DiarybookId DiarybookId { get; set; }
        public UserId CreatorUserId { get; set; }
        public UserDate Date { get; set; }
        public string Body { get; set; }
        public AttachmentFileSetId? AttachmentFileSetId { get; set; }

        DiaryId IIdentifiable<DiaryId>.ObjectId => DiaryId;
    }
}
