/*
 * Builds NotebookData from a NotebookRealmObjectV1: a named notebook placed in one note folder,
 * which NoteData entries reference by NotebookId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="NotebookData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static NotebookData ToData([NotNull] this NotebookRealmObjectV1 realmObject)
        {
            // NoteFolderId has no null branch, so every notebook is mapped with a folder ID.
            // Attributes is cast to NotebookAttributes without a check.
            return new NotebookData
            {
                NotebookId = new ClientNotebookId(realmObject.NotebookId),
                NoteFolderId = new ClientNoteFolderId(realmObject.NoteFolderId),
                Name = realmObject.Name,
                Attributes = (NotebookAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
