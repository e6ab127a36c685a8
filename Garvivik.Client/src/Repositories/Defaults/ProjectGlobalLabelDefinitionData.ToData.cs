/*
 * Turns a ProjectGlobalLabelDefinitionRealmObjectV1 into ProjectGlobalLabelDefinitionData, a
 * named, colored label tied to a user rather than to a calendar.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ProjectGlobalLabelDefinitionData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ProjectGlobalLabelDefinitionData ToData([NotNull] this ProjectGlobalLabelDefinitionRealmObjectV1 realmObject)
        {
            // Color is required, so IntToColor runs on every conversion. The resulting ID type is
            // the one TaskFamilyLabelData uses for its ProjectLabelDefinitionId. This overload
            // sets no Attributes member.
            return new ProjectGlobalLabelDefinitionData
            {
                ProjectGlobalLabelDefinitionId = new ClientProjectGlobalLabelDefinitionId(realmObject.ProjectGlobalLabelDefinitionId),
                UserId = new UserId(realmObject.UserId),
                Name = realmObject.Name,
                Color = RealmConvert.IntToColor(realmObject.Color),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
