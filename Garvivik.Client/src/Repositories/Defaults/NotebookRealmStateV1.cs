/*
 * Stores one record per notebook id with nullable DateTimeOffset stamps for its note folder id,
 * name and attributes.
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
public class NotebookRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long NotebookId { get; set; }


    /// <summary>
    /// The folder link has its own stamp, so a change to it is recorded apart from a change to the
    /// name.
    /// </summary>
    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? NoteFolderIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? NameUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? AttributesUpdatedAt { get; set; }
}
