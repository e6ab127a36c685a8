/*
 * Registers the current unregistered local user as a member. It validates the password, normalizes
 * the email, checks inside a local transaction that the stored user is still unregistered, and
 * calls the server registration API. It then copies the user fields the server returns into the
 * local row and commits. The user context is refreshed only after the transaction is disposed, so
 * it reads the committed row. Any exception, including a server failure, is logged and returned as
 * a failure result without CompleteTransaction being reached, and the sign-up analytics event is
 * sent only on the success path.
 */
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Repositories;
using Garvivik.Shared.Requests;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
	public class AccountCreation : AccountProcedureBase
	{
		public async Task<LogicResult> RegisterAccountInfoAsync(string emailAddress, Shared.Password password)
		{
			{
				LogicResult validationResult = base.ValidatePassword(password);
				if (!validationResult.IsSucceeded)
					return validationResult;
			}

			emailAddress = FilterEmailAddress(emailAddress);

			try
			{
				using (var db = DbRepositories.AccountCreationWithTransaction())
				{
					UserData user = db.GetUser(GarvivikApplication.Current.UserContext.UserId);
					{
						// A row already marked registered, or already holding an email, is refused
						// with UnknownError, so the server is never asked to register the same
						// local user twice.
						if (user.RegistrationType != Shared.RegistrationType.Unregistered || !string.IsNullOrEmpty(user.EmailAddress))
						{
							Logger.Warn($"データベース上は会員登録された状態で、新たに会員登録をしようとしました (RegistrationType: {user.RegistrationType}, EmailAddress: {user.EmailAddress})。");
							return LogicResult.Case.UnknownError();
						}
					}

					//会員登録
					GarvivikApiClient.IUserAuthentication client = new GarvivikApiClient(GarvivikApplication.Current.UserContext).UserAuthentication;
					var request = new RegisterAccountInfoRequest
					{
						EmailAddress = emailAddress,
						Password = password
					};
					// The server call runs while the local transaction is open; if it throws, no
					// local field has been changed yet and the catch below returns the failure.
					Shared.Responses.RegisterAccountInfoResponse response = await client.RegisterAccountInfoAsync(request);

					//サーバ側の会員登録は成功したので、クライアント側のデータベースの状態も調整
					user.EmailAddress = response.User.EmailAddress;
					user.ScreenName = response.User.ScreenName;
					user.RegistrationType = response.User.RegistrationType;
					user.Name = response.User.Name;
					user.IsAdHidden = response.User.IsAdHidden;
					user.ClientUpdatedAt = response.User.ClientUpdatedAt;
					db.Update(user);
					db.CompleteTransaction();
				}
				// This runs after the using block so the cached registration state reflects the
				// committed update.
				GarvivikApplication.Current.UserContext.Refresh();
			}
			catch (System.Exception exception)
			{
				Logger.Error(exception);
				return LogicResult.FromException(exception);
			}

			GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new SignUp());

			return LogicResult.Success();
		}
	}
}
