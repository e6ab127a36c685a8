/*
 * Converts a UserSpecialObjectReferenceRealmObjectV1 into its data type, which points a user at
 * one object of a given SpecialObjectReferenceType.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserSpecialObjectReferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserSpecialObjectReferenceData ToData([NotNull] this UserSpecialObjectReferenceRealmObjectV1 realmObject)
        {
            // ObjectId is an AnyOfObjectId over seven ID types: calendar, project folder, project,
            // note folder, notebook, diarybook and calendar set. ObjectReferenceType is cast from
            // its stored int, and this method does not check that the two agree.
            return new UserSpecialObjectReferenceData
            {
                UserSpecialObjectReferenceId = new ClientUserSpecialObjectReferenceId(realmObject.UserSpecialObjectReferenceId),
                UserId = new UserId(realmObject.UserId),
                ObjectReferenceType = (SpecialObjectReferenceType)realmObject.ObjectReferenceType,
                ObjectId = new AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>(realmObject.ObjectId),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
