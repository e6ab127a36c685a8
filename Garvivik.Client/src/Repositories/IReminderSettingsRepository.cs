/*
 * Switches two per-user-client notification flags, announcement and promotion. Each write carries
 * a current time supplied by the caller.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IReminderSettingsRepository : IDbRepository, IDisposable
    {
        void UpdateAnnouncementEnabled(UserClientId userClientId, bool announcementEnabled, JstClientDateTime now);

        void UpdatePromotionEnabled(UserClientId userClientId, bool promotionEnabled, JstClientDateTime now);
    }
}
