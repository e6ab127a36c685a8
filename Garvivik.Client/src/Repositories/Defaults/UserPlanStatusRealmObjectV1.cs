/*
 * Persists a user's plan status as a Realm object. It stores the plan id, an integer reason, an
 * optional commodity id, the activation and expiry instants, the assigned service, attributes and
 * client timestamps. Unlike the neighbouring preference objects, it neither implements
 * ISyncRealmObject nor has a SynchronizationState field.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class UserPlanStatusRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserPlanStatusRealmObjectV1>
{
    [PrimaryKey]
    [Preserve, DoNotNotify]
    public long UserPlanStatusId { get; set; }

    [Preserve, DoNotNotify]
    public long? ServerUserPlanStatusId { get; set; }

    [Preserve, DoNotNotify]
    public int UserId { get; set; }

    [Preserve, DoNotNotify]
    public int PlanId { get; set; }

    [Preserve, DoNotNotify]
    public int Reason { get; set; }

    [Preserve, DoNotNotify]
    public int? PlanCommodityId { get; set; }

    /// <summary>
    /// ActivatedAt and ValidUntil are set independently. Nothing in this type checks that
    /// ValidUntil falls after ActivatedAt.
    /// </summary>
    [Preserve, DoNotNotify]
    public DateTimeOffset ActivatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset ValidUntil { get; set; }

    [Preserve, DoNotNotify]
    public int AssignedService { get; set; }

    [Preserve, DoNotNotify]
    public int Attributes { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    long IUserDataRealmObject.PrimaryId => UserPlanStatusId;
}
