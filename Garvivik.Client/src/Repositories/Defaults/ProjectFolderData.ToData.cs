/*
 * Maps a ProjectFolderRealmObjectV1 to ProjectFolderData, one of the two parent kinds that a
 * ProjectData's ProjectFolderId can refer to.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ProjectFolderData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ProjectFolderData ToData([NotNull] this ProjectFolderRealmObjectV1 realmObject)
        {
            // Name is assigned as stored, and Attributes is cast to ProjectFolderAttributes
            // without a check. ClientDeletedAt is converted only when present.
            return new ProjectFolderData
            {
                ProjectFolderId = new ClientProjectFolderId(realmObject.ProjectFolderId),
                Name = realmObject.Name,
                Attributes = (ProjectFolderAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
