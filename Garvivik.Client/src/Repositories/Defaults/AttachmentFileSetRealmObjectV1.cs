/*
 * Maps an attachment file set to a Realm row keyed by AttachmentFileSetId. The row holds a
 * nullable server id, an int target type, an active flag, client timestamps and an int sync state,
 * and the explicit PrimaryId returns the local key.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class AttachmentFileSetRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<AttachmentFileSetRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long AttachmentFileSetId { get; set; }

    [DoNotNotify]
    public long? ServerAttachmentFileSetId { get; set; }

    [DoNotNotify]
    public int TargetType { get; set; }

    [DoNotNotify]
    public bool IsActive { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }
    
    long IUserDataRealmObject.PrimaryId => AttachmentFileSetId;
}
