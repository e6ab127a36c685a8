using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class DiaryRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<DiaryRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey] [property: DoNotNotify] public long DiaryId { get; set; }
    [property: DoNotNotify] public long? ServerDiaryId { get; set; }
    /// <summary>
    /// Stored as a plain long rather than a Realm relationship, so Realm does not check that the
    /// diarybook it names exists.
    /// </summary>
    [property: DoNotNotify] public long DiarybookId { get; set; }
    [property: DoNotNotify] public int CreatorUserId { get; set; }
    [property: DoNotNotify] public DateTimeOffset Date { get; set; }
    /// <summary>
    /// [Required] makes Body non-nullable in the Realm schema, so a null body cannot be stored.
    /// </summary>
    [property: DoNotNotify] [Required] public string Body { get; set; }
    [property: DoNotNotify] public long? AttachmentFileSetId { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientCreatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientUpdatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset? ClientDeletedAt { get; set; }
    [property: DoNotNotify] public int SynchronizationState { get; set; }

    long IUserDataRealmObject.PrimaryId => this.DiaryId;
}
