/*
 * Combines the outbound sync, purchase status and user repositories with lookups of user client
 * and daily reminder preferences and of attachment file sets and their files. It also adds an
 * update of user client preferences.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface IFromV1MigratorRepository :
        IOutboundSyncRepository,
        IPurchaseStatusesUpdateRepository,
        IUserRepository
    {
        UserClientPreferenceData GetUserClientPreferenceById(UserClientId userClientId);

        DailyReminderPreferenceData GetDailyReminderPreferenceByUserId(UserId userId);

        AttachmentFileSetData GetAttachmentFileSetOrNull(ClientAttachmentFileSetId id, bool nullIfDeleted);

        /// <summary>
        /// The file list is annotated NotNull, unlike the set lookup above it.
        /// </summary>
        [NotNull]
        IReadOnlyList<AttachmentFileData> GetAttachmentFiles(ClientAttachmentFileSetId id);

        void Update(UserClientPreferenceData data);
    }
}
