/*
 * Converts a DiaryRealmObjectV1 into DiaryData: one entry in a diarybook, with its creator, date,
 * body and an optional attachment set.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="DiaryData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static DiaryData ToData([NotNull] this DiaryRealmObjectV1 realmObject)
        {
            // Date uses DateTimeOffsetToUserDate rather than the client date-time converter, so
            // the entry carries a UserDate, not a JstClientDateTime. AttachmentFileSetId is null
            // when the row has none. Body is assigned as stored. The three client timestamps
            // follow the same pattern as the other overloads.
            return new DiaryData
            {
                DiaryId = new ClientDiaryId(realmObject.DiaryId),
                DiarybookId = new ClientDiarybookId(realmObject.DiarybookId),
                CreatorUserId = new UserId(realmObject.CreatorUserId),
                Date = RealmConvert.DateTimeOffsetToUserDate(realmObject.Date),
                Body = realmObject.Body,
                AttachmentFileSetId = realmObject.AttachmentFileSetId is { } attachmentFileSetId5
                    ? new ClientAttachmentFileSetId(attachmentFileSetId5)
                    : (ClientAttachmentFileSetId?)null,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt6
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt6)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
