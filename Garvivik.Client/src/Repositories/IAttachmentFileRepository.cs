/*
 * Repository for attachment file sets and files plus their per-user preferences. Inserts return
 * the new client-side id, UpdateAsUploaded records an optional server id, and GetServerId returns
 * a nullable server id.
 */
using System;
using Realms;
using Garvivik.Client.Logics.Procedures.Attachment;
using JetBrains.Annotations;
using Garvivik.Shared;
using Mio;
using Garvivik.Client.Logics.Procedures.Debug;

namespace Garvivik.Client.Repositories
{
    public interface IAttachmentFileRepository : IDbRepository, System.IDisposable
    {
        /// <summary>
        /// Overloaded on the id type: a set id yields a bundle, a file id yields a single file.
        /// </summary>
        AttachmentFileDataBundle GetById(ClientAttachmentFileSetId id);
        AttachmentFileData GetById(ClientAttachmentFileId id);
        UserAttachmentFilePreferenceData GetPreferenceByAttachmentFileIdOrNull(ClientAttachmentFileId id);

        /// <summary>
        /// 未送信のAttachmentFileDataを取得する
        /// </summary>
        AttachmentFileData[] GetAttachmentFilesNotUpdated();

        AttachmentFileId? GetServerId(ClientAttachmentFileId id);

        ClientAttachmentFileSetId Insert(AttachmentFileSetData data);
        void Update(AttachmentFileSetData data);

        ClientAttachmentFileId Insert(AttachmentFileData data);
        void Update(AttachmentFileData data);
        void UpdateAsUploaded(AttachmentFileData data, AttachmentFileId? serverId);

        /// <summary>
        /// Takes an update time along with the id.
        /// </summary>
        void Delete(ClientAttachmentFileId id, JstClientDateTime updatedAt);
    }
}
