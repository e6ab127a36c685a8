/*
 * Declares a preferences-backed storage whose preferences name is the configured application name
 * plus a fixed suffix. It passes that name to NamedPreferencesStorageBase through the Name
 * override. It also holds a private record implementing IUserContextUserData and a Key enum whose
 * members match that record's properties one for one.
 */
using Android.Content;
using Garvivik.Client.Data.Applications;
using Garvivik.Client.Data.Applications.DataStorageKeys;
using Garvivik.Client.Data.Applications.DataStorages;
using Garvivik.Client.Data.Logics.UserContexts.UserContextUserDatas;
using Garvivik.Shared;

namespace Garvivik.Client.Droid;

public class UserContextUserDataCacheStorage : NamedPreferencesStorageBase
{
    /// <summary>
    /// Instance initializers run only after the static field below has been set during type
    /// initialization, so Name never sees an unset value.
    /// </summary>
    protected override string Name { get; }
        = _sharedPreferencesName;

    /// <summary>
    /// Computed once per process, when the type is first used, from whatever
    /// ExternalModuleServicesConfiguration.Current holds then. For example, an ApplicationName of
    /// "App" gives "App.UserContextUserData".
    /// </summary>
    private static readonly string _sharedPreferencesName = ExternalModuleServicesConfiguration
        .Current.ApplicationName + ".UserContextUserData";

    private record UserContextUserData : IUserContextUserData
    {
        public UserId UserId { get; init; }
        public string? EmailAddress { get; init; }
        public RegistrationType RegistrationType { get; init; }
        public bool IsAdHidden { get; init; }
        public JstServerDateTime? EmailAddressVerifiedAt { get; init; }
        public JstClientDateTime ClientCreatedAt { get; init; }
    }

    /// <summary>
    /// The six members correspond in name and order to the record's six properties.
    /// </summary>
    private enum Key
    {
        UserId,
        EmailAddress,
        RegistrationType,
        IsAdHidden,
        EmailAddressVerifiedAt,
        ClientCreatedAt,
    }
}
