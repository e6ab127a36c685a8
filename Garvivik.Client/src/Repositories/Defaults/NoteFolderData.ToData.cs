/*
 * Maps a NoteFolderRealmObjectV1 to NoteFolderData, the folder that NotebookData points at through
 * NoteFolderId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="NoteFolderData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static NoteFolderData ToData([NotNull] this NoteFolderRealmObjectV1 realmObject)
        {
            // ClientDeletedAt is the only optional member here. Attributes is a direct cast to
            // NoteFolderAttributes, so stored codes are not checked.
            return new NoteFolderData
            {
                NoteFolderId = new ClientNoteFolderId(realmObject.NoteFolderId),
                Name = realmObject.Name,
                Attributes = (NoteFolderAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
