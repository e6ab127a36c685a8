/*
 * Maps a UserRealmObjectV1 to UserData, which holds the user's email address, screen name, name,
 * registration type and the IsAdHidden flag.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserData ToData([NotNull] this UserRealmObjectV1 realmObject)
        {
            // Text fields are assigned as stored, without trimming or validation. RegistrationType
            // is a direct cast. IsAdHidden is taken as stored.
            return new UserData
            {
                UserId = new UserId(realmObject.UserId),
                EmailAddress = realmObject.EmailAddress,
                ScreenName = realmObject.ScreenName,
                Name = realmObject.Name,
                RegistrationType = (RegistrationType)realmObject.RegistrationType,
                IsAdHidden = realmObject.IsAdHidden,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
