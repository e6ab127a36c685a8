/*
 * Converts a ProjectRealmObjectV1 into ProjectData. A project's parent may be either a project
 * folder or another project, and the project also records a RootProjectId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ProjectData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ProjectData ToData([NotNull] this ProjectRealmObjectV1 realmObject)
        {
            // ProjectFolderId is wrapped in AnyOfObjectId<ClientProjectFolderId, ClientProjectId>,
            // so one field holds either kind of parent and this method does not say which.
            // RootProjectId is required. FinishedAt is optional: a null column gives null, and
            // otherwise it is converted like the client timestamps.
            return new ProjectData
            {
                ProjectId = new ClientProjectId(realmObject.ProjectId),
                ProjectFolderId = new AnyOfObjectId<ClientProjectFolderId, ClientProjectId>(realmObject.ProjectFolderId),
                RootProjectId = new ClientProjectId(realmObject.RootProjectId),
                Name = realmObject.Name,
                DefaultColor = RealmConvert.IntToColor(realmObject.DefaultColor),
                FinishedAt = realmObject.FinishedAt is { } finishedAt5
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(finishedAt5)
                    : (JstClientDateTime?)null,
                Attributes = (ProjectAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt6
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt6)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
