/*
 * Stores one record per diarybook id with nullable DateTimeOffset stamps for its name and
 * attributes; null means no stamp is held.
 */
using System;
using Realms;
using PropertyChanged;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable 1591
#pragma warning disable 8618
#pragma warning disable 8669

[Preserve(AllMembers = true)]
public class DiarybookRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long DiarybookId { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? NameUpdatedAt { get; set; }


    /// <summary>
    /// Adding or renaming a stamp property here changes the Realm schema for this class.
    /// </summary>
    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? AttributesUpdatedAt { get; set; }
}
