/*
 * Holds nullable timestamps for the user, attachment file and additional-information-key fields of
 * one attachment file preference, keyed by its id.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;


[Preserve(AllMembers = true)]
public class UserAttachmentFilePreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// As the primary key, each preference id has at most one state object.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long UserAttachmentFilePreferenceId { get; set; }

    [DoNotNotify]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? AttachmentFileIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? AdditionalInformationKeyUpdatedAt { get; set; }
}
