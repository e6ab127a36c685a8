/*
 * Reads standalone stamps singly or by date range, updates them and deletes them by id with a
 * caller-supplied current time, alongside the attachment file members.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarStandaloneStampRepository : IAttachmentFileRepository
    {
        StandaloneStampData GetStandaloneStampOrNull(ClientStandaloneStampId id);

        [NotNull]
        IReadOnlyList<StandaloneStampData> GetStandaloneStamps(UserDate from, UserDate to);

        void Update(StandaloneStampData data);
        void DeleteStamp(ClientStandaloneStampId id, JstClientDateTime now);
    }
}
