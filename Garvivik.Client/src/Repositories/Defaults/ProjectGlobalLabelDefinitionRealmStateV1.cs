/*
 * Stores one record per project global label definition id with nullable DateTimeOffset stamps for
 * its user id, name and color.
 */
using System;
using Realms;
using PropertyChanged;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable 1591
#pragma warning disable 8618
#pragma warning disable 8669

/// <summary>
/// Preserve with AllMembers keeps linker trimming from removing any member of this class.
/// </summary>
[Preserve(AllMembers = true)]
public class ProjectGlobalLabelDefinitionRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long ProjectGlobalLabelDefinitionId { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? NameUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? ColorUpdatedAt { get; set; }
}
