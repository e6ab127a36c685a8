/*
 * Stores one record per diary id with nullable DateTimeOffset stamps for the diarybook id, creator
 * user id, date, body and attachment file set id.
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
public class DiaryRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long DiaryId { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? DiarybookIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? CreatorUserIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? DateUpdatedAt { get; set; }


    /// <summary>
    /// DoNotNotify keeps the PropertyChanged weaver from adding change notifications for this
    /// stamp.
    /// </summary>
    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? BodyUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? AttachmentFileSetIdUpdatedAt { get; set; }
}
