/*
 * Lets the signed-in user change their email address, screen name or password by sending each
 * change to the server API. For email and screen name, the local user row is read inside a
 * transaction, and a user stored as unregistered is refused before any request is sent. Only after
 * the server call returns is the row updated and the transaction completed, so a failed request
 * leaves the local row unchanged. UserContext.Refresh then reloads the context. Exceptions are
 * logged and returned as a LogicResult.
 */
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class AccountModification : AccountProcedureBase
    {
        /// <summary>
        /// Reads the address from the first user row in the local account store; First throws if
        /// the store holds no user.
        /// </summary>
        public string GetCurrentEmailAddress()
        {
            using (var db = DbRepositories.AccountDetail())
            {
                return db.GetUsers().First().EmailAddress;
            }
        }

        public async Task<LogicResult> ChangeEmailAddressAsync(string newEmailAddress)
        {
            // Trimming happens before the try block, so a null address throws to the caller
            // instead of becoming a failure result.
            newEmailAddress = FilterEmailAddress(newEmailAddress);
            try
            {
                using (var db = DbRepositories.AccountCreationWithTransaction())
                {
                    var user = db.GetUser(GarvivikApplication.Current.UserContext.UserId);
                    // A local unregistered state ends the call with UnknownError and no server
                    // request, so the server and local store cannot drift apart here.
                    if (user.RegistrationType == RegistrationType.Unregistered)
                    {
                        Logger.Warn("データベース上は非会員の状態で、メールアドレスを変更しようとしました。");
                        return LogicResult.Case.UnknownError();
                    }

                    var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);
                    // The server call runs before the local edit; if it throws, the update and
                    // CompleteTransaction below are skipped and the catch turns the exception into
                    // a result.
                    await api.User.ChangeEmailAddressAsync(
                        new ChangeEmailAddressRequest()
                        {
                            NewEmailAddress = newEmailAddress
                        });

                    user.EmailAddress = newEmailAddress;
                    user.ClientUpdatedAt = new JstClientDateTime(DateTimeOffset.Now);
                    db.Update(user);

                    // Reached only after both the server change and the local update succeeded.
                    db.CompleteTransaction();
                }

                // Runs after the using block has disposed the repository, so the context reloads
                // after the transaction has ended.
                GarvivikApplication.Current.UserContext.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return LogicResult.FromException(ex);
            }
            return LogicResult.Success();
        }

        /// <summary>
        /// Same flow as the email change, except that the new screen name is sent and stored
        /// exactly as given, without trimming.
        /// </summary>
        public async Task<LogicResult> ChangeScreenNameAsync(string newScreenName)
        {
            try
            {
                using (var db = DbRepositories.AccountCreationWithTransaction())
                {
                    var user = db.GetUser(GarvivikApplication.Current.UserContext.UserId);
                    if (user.RegistrationType == RegistrationType.Unregistered)
                    {
                        Logger.Warn("データベース上は非会員の状態で、ScreenName を変更しようとしました。");
                        return LogicResult.Case.UnknownError();
                    }

                    var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);
                    await api.User.ChangeScreenNameAsync(
                        new ChangeScreenNameRequest()
                        {
                            NewScreenName = newScreenName
                        });

                    user.ScreenName = newScreenName;
                    user.ClientUpdatedAt = new JstClientDateTime(DateTimeOffset.Now);
                    db.Update(user);

                    db.CompleteTransaction();
                }

                GarvivikApplication.Current.UserContext.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return LogicResult.FromException(ex);
            }
            return LogicResult.Success();
        }

        public async Task<LogicResult> ChangePasswordAsync(string currentPasswordString, string newPasswordString, string newPasswordConfirmString)
        {
            // The confirmation check comes first, so "abc" against "abd" fails with a mismatch
            // message before any format rule is tested.
            if (newPasswordString != newPasswordConfirmString)
            {
                return LogicResult.Failure("新しいパスワードが一致しません。");
            }

            // Only the new password is checked locally; the current one goes to the server
            // unchecked, and the server decides whether it is correct.
            var newPassword = new Password(newPasswordString);
            var validation = ValidatePassword(newPassword);
            if (!validation.IsSucceeded)
            {
                return validation;
            }

            try
            {
                // A password change touches no local data, so there is no transaction and no
                // context refresh.
                var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);
                await api.UserAuthentication.ChangePasswordAsync(
                    new ChangePasswordRequest()
                    {
                        Password = new Password(currentPasswordString),
                        NewPassword = newPassword
                    });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return LogicResult.FromException(ex);
            }
            return LogicResult.Success();
        }
    }
}
