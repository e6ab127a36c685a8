/*
 * Wraps password-related calls to the user authentication API and turns each outcome into a
 * LogicResult instead of letting exceptions escape. Checking a password uses an API client built
 * from the current user context. Both reset requests funnel through one private helper that builds
 * a client without that context and sends the reset mail. The two public reset overloads differ
 * only in where the address comes from and in the success message they attach.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Requests;

namespace Garvivik.Client.Logics.Procedures.User
{
    public class PasswordConfirmation
    {
        public async Task<LogicResult> CheckAsync(Password password)
        {
            try
            {
                // The client is given the current user context here, unlike the reset helper
                // below.
                var client = new GarvivikApiClient(GarvivikApplication.Current.UserContext).UserAuthentication;
                var request = new CheckPasswordRequest
                {
                    Password = password
                };
                await client.CheckPasswordAsync(request);

                return LogicResult.Success();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                // Any exception is logged and converted, so callers inspect only the returned
                // result.
                return LogicResult.FromException(ex);
            }
        }

        /// <summary>
        /// ユーザーが登録しているメールアドレス宛に、パスワード再設定メールを送信します。
        /// </summary>
        public async Task<LogicResult> RequestResetAsync()
        {
            var emailAddress = GarvivikApplication.Current.UserContext.EmailAddress;
            // A null or empty stored address fails fast, without calling the API.
            if (string.IsNullOrEmpty(emailAddress))
                return LogicResult.Failure("メールアドレスが設定されていません。");

            var result =  await RequestResetAsyncCore(emailAddress).ConfigureAwait(continueOnCapturedContext: false);
            // The success message is attached only on success; a failure passes through with its
            // own message.
            return result.IsSucceeded
                ? result.WithMessage("登録されているメールアドレス宛にパスワード再設定のURLを送信しました。")
                : result;
        }

        /// <summary>
        /// 指定したメールアドレス宛に、パスワード再設定メールを送信します。
        /// </summary>
        public async Task<LogicResult> RequestResetAsync(string emailAddress)
        {
            var result =  await RequestResetAsyncCore(emailAddress).ConfigureAwait(continueOnCapturedContext: false);
            return result.IsSucceeded
                ? result.WithMessage("パスワード再設定のURLを送信しました。")
                : result;
        }

        /// <summary>
        /// Shared by both reset overloads. Unlike CheckAsync, the client is constructed without the
        /// user context, and any exception becomes a failed result.
        /// </summary>
        private static async Task<LogicResult> RequestResetAsyncCore(string emailAddress)
        {
            try
            {
                var client = new GarvivikApiClient().UserAuthentication;
                var request = new SendPasswordResetMailRequest
                {
                    EmailAddress = emailAddress
                };
                await client.SendPasswordResetMailAsync(request);

                return LogicResult.Success();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                return LogicResult.FromException(ex);
            }
        }
    }
}
