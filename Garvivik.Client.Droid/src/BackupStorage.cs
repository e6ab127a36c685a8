/*
 * Stores the signed-in user's id, client id and authentication token in a private
 * SharedPreferences file and reads them back as one tuple. Each value is written separately, under
 * its enum member name as key. Reading succeeds only when all three are present, so a partially
 * written set yields null rather than a half-filled result.
 */
using Android.Content;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Droid
{
    public class BackupStorage : NamedPreferencesStorageBase
    {
        /// <summary>
        /// The same constant feeds both Name and the GetSharedPreferences call in the constructor,
        /// keeping the two in step.
        /// </summary>
        private const string _sharedPreferencesName = "Garvivik.BackupStorage";
        protected override string Name => _sharedPreferencesName;

        public BackupStorage(Context context)
            : base(context.GetSharedPreferences(_sharedPreferencesName, FileCreationMode.Private))
        {
        }

        public void SetUserId(UserId id) => Set(GetKey(Key.UserId), UserId.UnsafeGetValue(id));

        public void SetUserClientId(UserClientId id) => Set(GetKey(Key.UserClientId), UserClientId.UnsafeGetValue(id));

        public void SetAuthenticationToken(PlainAuthenticationToken token)
        {
            // A token without a value is rejected with an exception instead of being stored.
            if (!token.HasValue)
            {
                throw new System.InvalidOperationException("無効な PlainAuthenticationToken を保存しようとしました。");
            }
            Set(GetKey(Key.AuthenticationToken), PlainAuthenticationToken.UnsafeGetValue(token));
        }

        public (UserId userId, UserClientId userClientId, PlainAuthenticationToken authenticationToken)?
            GetAuthenticationOrNull()
        {
            // The user id is read as a 32-bit integer and the client id as a 64-bit integer. A
            // missing entry at either step returns null at once.
            var userIdValue = GetInt32(GetKey(Key.UserId));
            if (userIdValue == null) return null;
            var userClientIdValue = GetInt64(GetKey(Key.UserClientId));
            if (userClientIdValue == null) return null;
            var authenticationTokenValue = GetString(GetKey(Key.AuthenticationToken));
            // An empty stored token counts as missing, the same as an absent one.
            if (string.IsNullOrEmpty(authenticationTokenValue)) return null;
            
            return (new UserId(userIdValue.Value),
                new UserClientId(userClientIdValue.Value),
                new PlainAuthenticationToken(authenticationTokenValue));
        }

        /// <summary>
        /// Keys are the enum member names, e.g. Key.UserId gives "UserId". Renaming a member
        /// therefore leaves previously saved values under the old key.
        /// </summary>
        private static string GetKey(Key key) => key.ToString();

        private enum Key
        {
            UserId,
            UserClientId,
            AuthenticationToken
        }
    }
}
