using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class DiarybookRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<DiarybookRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey] [property: DoNotNotify] public long DiarybookId { get; set; }
    [property: DoNotNotify] public long? ServerDiarybookId { get; set; }
    [property: DoNotNotify] [Required] public string Name { get; set; }
    [property: DoNotNotify] public int Attributes { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientCreatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientUpdatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset? ClientDeletedAt { get; set; }
    [property: DoNotNotify] public int SynchronizationState { get; set; }

    /// <summary>
    /// PrimaryId exposes the local DiarybookId, the same kind of value that
    /// DiaryRealmObjectV1.DiarybookId holds as a plain long.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => this.DiarybookId;
}
