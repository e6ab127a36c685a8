/*
 * Stores one record per project id with nullable DateTimeOffset stamps for six project fields:
 * folder id, root project id, name, default color, attributes and finished-at.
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
public class ProjectRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long ProjectId { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? ProjectFolderIdUpdatedAt { get; set; }


    /// <summary>
    /// The root project link has a stamp separate from the folder link, so each can be set alone.
    /// </summary>
    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? RootProjectIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? NameUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? DefaultColorUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? AttributesUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? FinishedAtUpdatedAt { get; set; }
}
