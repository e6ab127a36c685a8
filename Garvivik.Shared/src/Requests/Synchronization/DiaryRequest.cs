/*
 * Carries one diary entry in a synchronization request keyed by a plain DiaryId: its diarybook,
 * creator, date, body and optional attachment set.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class DiaryRequest : SynchronizationRequestBase, IIdentifiable<DiaryId>
    {
        public DiaryId DiaryId { get; set; }
        DiaryId IIdentifiable<DiaryId>.ObjectId => DiaryId;
        public RequestProperty<DiarybookId> DiarybookId { get; set; }
        public RequestProperty<UserId> CreatorUserId { get; set; }
        public RequestProperty<UserDate> Date { get; set; }
        public RequestProperty<string> Body { get; set; }
        /// <summary>
        /// The id is nullable, so an entry can be sent with no attachment set id.
        /// </summary>
        public RequestProperty<AttachmentFileSetId?> AttachmentFileSetId { get; set; }
    }
}
