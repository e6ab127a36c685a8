/*
 * Holds helpers that account procedures share: trimming email input, checking email and password
 * format through InputValidator, and asking the server whether an address is available.
 */
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Requests;
using System;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class AccountProcedureBase
    {
        protected static string FilterEmailAddress(string emailAddress)
        {
            return emailAddress.Trim();
        }

        public LogicResult ValidateEmailAddress(string emailAddress)
        {
            return InputValidator.IsEmailAddressValid(FilterEmailAddress(emailAddress)).ToLogicResult();
        }

        /// <summary>
        /// The address is trimmed and format-checked locally before any request, so a malformed
        /// address never reaches the server. The response value is not read, so the result is a
        /// failure only when the request throws.
        /// </summary>
        public async Task<LogicResult> CheckEmailAddressAvailabilityAsync(string emailAddress)
        {
            emailAddress = FilterEmailAddress(emailAddress);
            if (!ValidateEmailAddress(emailAddress).IsSucceeded)
            {
                return LogicResult.Failure(GarvivikResources.Messages.EmailAddressValidationFailed);
            }

            try
            {
                var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);
                await api.User.GetEmailAddressAvailabilityAsync(new GetEmailAddressAvailabilityRequest
                {
                    EmailAddress = emailAddress
                });

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return LogicResult.FromException(ex);
            }

            return LogicResult.Success();
        }

        public LogicResult ValidatePassword(Password password)
        {
            return InputValidator.IsPasswordValid(password).ToLogicResult();
        }
    }
}
