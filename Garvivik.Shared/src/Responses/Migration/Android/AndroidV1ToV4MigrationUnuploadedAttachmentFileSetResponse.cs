/*
 * Groups not-yet-uploaded files by the object they attach to; AttachmentFileSetId is nullable, and
 * TargetId's type parameters limit it to schedule, note or diary ids.
 */
namespace Garvivik.Shared.Responses.Migration.Android
{
    public class AndroidV1ToV4MigrationUnuploadedAttachmentFileSetResponse
    {
        public AttachmentFileSetId? AttachmentFileSetId { get; set; }
        public AttachmentTargetType TargetType { get; set; }
        public AnyOfObjectId<ScheduleId, NoteId, DiaryId> TargetId { get; set; }
        public AndroidV1ToV4MigrationUnuploadedAttachmentFileResponse[] AttachmentFiles { get; set; }
    }
}
