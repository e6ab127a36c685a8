using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class NotebookRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<NotebookRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// As the primary key, NotebookId must be unique, so adding a second notebook with the same id
    /// fails unless it is added as an update.
    /// </summary>
    [PrimaryKey] [property: DoNotNotify] public long NotebookId { get; set; }
    [property: DoNotNotify] public long? ServerNotebookId { get; set; }
    /// <summary>
    /// A plain long rather than a Realm link, so the folder it names is not checked.
    /// </summary>
    [property: DoNotNotify] public long NoteFolderId { get; set; }
    [property: DoNotNotify] [Required] public string Name { get; set; }
    [property: DoNotNotify] public int Attributes { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientCreatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientUpdatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset? ClientDeletedAt { get; set; }
    [property: DoNotNotify] public int SynchronizationState { get; set; }

    long IUserDataRealmObject.PrimaryId => this.NotebookId;
}
