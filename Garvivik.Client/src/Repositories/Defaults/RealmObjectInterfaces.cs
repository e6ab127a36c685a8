using System;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// A stored user-data record; PrimaryId is its local id (the Realm primary key).
    /// </summary>
    public interface IUserDataRealmObject
    {
        long PrimaryId { get; }
    }

    /// <summary>
    /// A record holding the per-field last-change times of a user-data record.
    /// </summary>
    public interface IUserDataRealmStateObject
    {
    }

    /// <summary>
    /// A record that is sent to the server; SynchronizationState holds a
    /// <see cref="Garvivik.Shared.SynchronizationState"/> value.
    /// </summary>
    public interface ISyncRealmObject
    {
        DateTimeOffset ClientUpdatedAt { get; }

        int SynchronizationState { get; set; }
    }

    /// <summary>
    /// Orders records of one type by their local id.
    /// </summary>
    public interface IIdComparable<in T>
    {
        int CompareId(T other)
            => ((IUserDataRealmObject)this).PrimaryId.CompareTo(((IUserDataRealmObject)other).PrimaryId);
    }
}
