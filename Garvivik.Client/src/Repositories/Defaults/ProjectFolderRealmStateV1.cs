/*
 * Stores one record per project folder id with nullable DateTimeOffset stamps for its name and
 * attributes.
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
public class ProjectFolderRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// Primary key: Realm holds at most one record per project folder id.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long ProjectFolderId { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? NameUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? AttributesUpdatedAt { get; set; }
}
