/*
 * Reads the local account's email and screen name, and logs the user out. For registered users,
 * logout first renews the edit client and runs a manual inbound sync without the range limit, then
 * calls the server logout. Failures in any of those steps are only logged, and local application
 * and onboarding state is cleaned regardless.
 */
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Client.Logics.Procedures.Sync;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
	public class AccountDetail
	{
		public (string emailAddress, string screenName) GetUser()
		{
			using (IAccountDetailRepository db = DbRepositories.AccountDetail())
			{
				// First() throws when the local user table is empty; the method assumes a user row
				// exists.
				UserData user = db.GetUsers().First();
				return (user.EmailAddress, user.ScreenName);
			}
		}

		public async Task LogoutAsync()
		{
			try
			{
				IUserContext userContext = GarvivikApplication.Current.UserContext;

				if(userContext.RegistrationType.Value == RegistrationType.Registered)
				{
					//ログアウトする前にコメット・強制同期
					await GarvivikApplication.Current.CreateUserClientEdit().RenewIfNeeded().ConfigureAwait(false);
					await new InboundSynchronizer().RunAsync(InboundSyncType.Manual, ignoresRangeConstraint: true).ConfigureAwait(false);	//抽出足りない分追加
				}

				var client = new GarvivikApiClient(userContext);
				await client.UserAuthentication.LogoutAsync(new LogoutRequest()).ConfigureAwait(false);
				Logger.Info("ログアウトしました。");
			}
			catch (System.Exception exception)
			{
				Logger.Error(exception);
				// ログアウトなので失敗は無視して良い
			}

			// Reached whether sync or server logout failed, so the device always ends in the
			// logged-out local state.
			GarvivikApplication.Current.CleanForLogout();
			GarvivikApplication.Current.CreateOnboarding().CleanForLogout();
		}
	}
}
