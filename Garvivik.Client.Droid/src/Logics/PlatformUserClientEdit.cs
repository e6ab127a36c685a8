/*
 * Android variant of the user client edit procedure: it never asks for the client to be renewed,
 * and it writes each updated authentication into backup storage.
 */
namespace Garvivik.Client.Droid.Logics
{
    using Garvivik.Client.Infrastructures;
    using Garvivik.Client.Logics.Procedures.User;
    using Garvivik.Shared;

    public class PlatformUserClientEdit : UserClientEdit
    {
        protected override bool RequireRenewClientByPlatform(UserClientId fromPreferenceStorage)
        {
            // Android はデータを端末間で共有できるので不要
            return false;
        }

        /// <summary>
        /// Writes the same three values as user creation and the backup login retry, so all three
        /// paths leave backup storage holding one matching user id, client id and token.
        /// </summary>
        protected override void OnUserAuthenticationUpdated(UserAuthentication userAuthentication)
        {
            PlatformGarvivikApplication.Current.BackupStorage.SetUserId(userAuthentication.UserId);
            PlatformGarvivikApplication.Current.BackupStorage.SetUserClientId(userAuthentication.UserClientId);
            PlatformGarvivikApplication.Current.BackupStorage.SetAuthenticationToken(userAuthentication.ClientToken);
        }
    }
}
