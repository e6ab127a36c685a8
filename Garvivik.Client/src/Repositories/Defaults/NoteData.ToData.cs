/*
 * Converts a NoteRealmObjectV1 into NoteData: a note in a notebook with its creator, Title,
 * TitleFurigana, body, optional attachment set and ModifiedAt time.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="NoteData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static NoteData ToData([NotNull] this NoteRealmObjectV1 realmObject)
        {
            // ModifiedAt is a separate required timestamp, converted with
            // DateTimeOffsetToJstClientDateTime just as ClientUpdatedAt is. This method does not
            // relate the two. AttachmentFileSetId is null when the row has no set. Title,
            // TitleFurigana and Body are assigned as stored.
            return new NoteData
            {
                NoteId = new ClientNoteId(realmObject.NoteId),
                NotebookId = new ClientNotebookId(realmObject.NotebookId),
                CreatorUserId = new UserId(realmObject.CreatorUserId),
                Title = realmObject.Title,
                TitleFurigana = realmObject.TitleFurigana,
                Body = realmObject.Body,
                AttachmentFileSetId = realmObject.AttachmentFileSetId is { } attachmentFileSetId6
                    ? new ClientAttachmentFileSetId(attachmentFileSetId6)
                    : (ClientAttachmentFileSetId?)null,
                ModifiedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ModifiedAt),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt7
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt7)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
