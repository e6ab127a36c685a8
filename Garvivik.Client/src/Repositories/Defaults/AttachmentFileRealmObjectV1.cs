/*
 * Maps one attachment file to a Realm row keyed by a local long id. The row holds nullable server
 * and file-set ids, image size, order, client timestamps and an int sync state. Every property is
 * left out of change-notification weaving, and PrimaryId hands the local key to
 * IUserDataRealmObject.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class AttachmentFileRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<AttachmentFileRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long AttachmentFileId { get; set; }

    [DoNotNotify]
    public long? ServerAttachmentFileId { get; set; }

    [DoNotNotify]
    public long? AttachmentFileSetId { get; set; }

    [DoNotNotify]
    public int UploaderUserId { get; set; }

    [DoNotNotify]
    public string? Name { get; set; }

    /// <summary>
    /// Required makes Realm reject null here, so the empty-string default keeps a freshly created
    /// instance storable before a real type is assigned.
    /// </summary>
    [Required]
    [DoNotNotify]
    public string MimeType { get; set; } = string.Empty;

    [DoNotNotify]
    public int? ImageWidth { get; set; }

    [DoNotNotify]
    public int? ImageHeight { get; set; }

    [DoNotNotify]
    public int? Position { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientAttachedAt { get; set; }

    [DoNotNotify]
    public string? OutboxFileName { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }
    
    long IUserDataRealmObject.PrimaryId => AttachmentFileId;
}
