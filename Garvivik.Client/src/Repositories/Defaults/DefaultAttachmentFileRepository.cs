/*
 * Reads and writes attachment file sets, their files and per-user file preferences in the local
 * Realm store, handing each operation to helpers inherited from DefaultDbRepositoryBase. Looking
 * up a set returns a bundle of the set and its files in a fixed order. Upload tracking runs
 * through two methods. GetAttachmentFilesNotUpdated lists files that have no server id yet.
 * UpdateAsUploaded stores a file's server id and clears its outbox file name, which takes the file
 * off that list when a server id is given.
 */
using System;
using System.Linq;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    // ReSharper disable once InconsistentNaming
    internal class DefaultAttachmentFileRepository : DefaultDbRepositoryBase, IAttachmentFileRepository
    {
        #region DefaultDbRepositoryBase

        public DefaultAttachmentFileRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        #endregion

        public AttachmentFileDataBundle GetById(ClientAttachmentFileSetId id)
        {
            // The null-forgiving operator means a missing set is not checked here; the bundle is
            // built from whatever the helper returns.
            var setData = this.GetAttachmentFileSetData(id, true)!;

            var attachmentFiles = this.EnumerateAttachmentFileDataByAttachmentFileSetId(id)
                .ToArray();
            // Sorts in place with the shared comparer, so the bundle's file order does not depend
            // on the order in which the store enumerates files.
            Array.Sort(attachmentFiles, RepositorySortComparers.AttachmentFile);

            return new AttachmentFileDataBundle(setData, attachmentFiles);
        }

        public AttachmentFileData GetById(ClientAttachmentFileId id)
        {
            return this.GetAttachmentFileData(id, true)!;
        }

        public UserAttachmentFilePreferenceData? GetPreferenceByAttachmentFileIdOrNull(ClientAttachmentFileId id)
        {
            // The typed id is unwrapped so the predicate compares raw stored values;
            // FirstOrDefault yields null when the user has no preference for this file.
            var rawId = ClientAttachmentFileId.UnsafeGetValue(id);

            return this.EnumerateUserAttachmentFilePreferenceData(x => x.AttachmentFileId == rawId)
                .FirstOrDefault();
        }

        public AttachmentFileData[] GetAttachmentFilesNotUpdated()
        {
            // A null server id marks a file that has not been uploaded; ascending ClientAttachedAt
            // puts the oldest attachment first.
            return this.EnumerateAttachmentFileData(x => x.ServerAttachmentFileId == null)
                .OrderBy(x => x.ClientAttachedAt)
                .ToArray();
        }

        public AttachmentFileId? GetServerId(ClientAttachmentFileId id)
        {
            // A default id returns null without touching the store.
            if (id == default)
                return null;

            var @object = this.FindRealmObject<AttachmentFileRealmObjectV1>(ClientAttachmentFileId.UnsafeGetValue(id));
            return @object.ServerAttachmentFileId != null ? new AttachmentFileId(@object.ServerAttachmentFileId.Value) : (AttachmentFileId?)null;
        }

        public ClientAttachmentFileSetId Insert(AttachmentFileSetData data)
        {
            return this.InsertData(data);
        }

        public void Update(AttachmentFileSetData data)
        {
            this.UpdateData(data);
        }

        public ClientAttachmentFileId Insert(AttachmentFileData data)
        {
            return this.InsertData(data);
        }

        public void Update(AttachmentFileData data)
        {
            this.UpdateData(data);
        }

        public void UpdateAsUploaded(AttachmentFileData data, AttachmentFileId? serverId)
        {
            var @object = this.FindRealmObject<AttachmentFileRealmObjectV1>(ClientAttachmentFileId.UnsafeGetValue(data.AttachmentFileId));

            {
                var o = @object;
                // A null serverId clears the stored server id instead of setting it, so the file
                // shows up again in GetAttachmentFilesNotUpdated.
                o.ServerAttachmentFileId = serverId != null ? AttachmentFileId.UnsafeGetValue(serverId.Value) : default(long?);
                o.OutboxFileName = null;
            }
        }

        public void Delete(ClientAttachmentFileId id, JstClientDateTime updatedAt)
        {
            this.DeleteAttachmentFile(id, updatedAt);
        }
    }
}
