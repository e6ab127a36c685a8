/*
 * Maps a UserAttachmentFilePreferenceRealmObjectV1 to UserAttachmentFilePreferenceData. It ties a
 * user to an attachment file together with an AdditionalInformationKey string.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserAttachmentFilePreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserAttachmentFilePreferenceData ToData([NotNull] this UserAttachmentFilePreferenceRealmObjectV1 realmObject)
        {
            // AdditionalInformationKey is assigned as stored, with no conversion. The file ID uses
            // the same ClientAttachmentFileId type as AttachmentFileData, so the two can be
            // matched directly.
            return new UserAttachmentFilePreferenceData
            {
                UserAttachmentFilePreferenceId = new ClientUserAttachmentFilePreferenceId(realmObject.UserAttachmentFilePreferenceId),
                UserId = new UserId(realmObject.UserId),
                AttachmentFileId = new ClientAttachmentFileId(realmObject.AttachmentFileId),
                AdditionalInformationKey = realmObject.AdditionalInformationKey,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
