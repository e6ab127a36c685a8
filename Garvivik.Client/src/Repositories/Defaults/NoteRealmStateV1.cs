/*
 * Stores one record per note id with nullable DateTimeOffset stamps for seven note fields, from
 * notebook id and creator through body, attachment file set and modified-at.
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
public class NoteRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long NoteId { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? NotebookIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? CreatorUserIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? TitleUpdatedAt { get; set; }


    /// <summary>
    /// Title and title furigana carry separate stamps, so one can change without the other.
    /// </summary>
    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? TitleFuriganaUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? BodyUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? AttachmentFileSetIdUpdatedAt { get; set; }


    /// <summary>
    /// Realm stores DateTimeOffset in UTC, so the original offset of this stamp is not kept.
    /// </summary>
    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? ModifiedAtUpdatedAt { get; set; }
}
