/*
 * Validates user input. Email addresses are checked against a regular expression, passwords by
 * length, and strings against three fixed size limits. The two validation methods report problems
 * as an OperationResult failure carrying a message instead of throwing, while the size checks
 * return a plain bool.
 */
using Garvivik.Shared.Linq;

namespace Garvivik.Shared.Logics
{
    public static class InputValidator
    {
        public static OperationResult IsEmailAddressValid(string emailAddress)
        {
            // Null, empty and whitespace-only input is reported separately, before the pattern is
            // tried.
            if (string.IsNullOrWhiteSpace(emailAddress))
                return OperationResult.Failure("メールアドレスが空です。");
            // The pattern needs a local part of letters, digits and listed symbols, an @, then one
            // or more dot-separated labels of 1 to 63 letters, digits or hyphens that neither
            // start nor end with a hyphen.
            if (!System.Text.RegularExpressions.Regex.IsMatch(emailAddress, "^[a-zA-Z0-9.!#$%&'*+/=?^_`{|}~-]+@[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?(?:\\.[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?)*$"))
                return OperationResult.Failure("メールアドレスが正しくありません。");
            return OperationResult.Success();
        }

        public static OperationResult IsPasswordValid(Password password)
        {
            if (!password.HasValue)
                return OperationResult.Failure("パスワードが空です。");
            // The raw value is read only after HasValue has been checked.
            var s = Password.UnsafeGetValue(password);
            // Accepted lengths run from 6 to 1000 characters, both inclusive.
            if (s.Length < 6)
                return OperationResult.Failure("パスワードが短すぎます。");
            if (s.Length > 1000)
                return OperationResult.Failure("パスワードが長すぎます。");
            return OperationResult.Success();
        }

        /// <summary>
        /// A null string always fits. The limits work out to 16383, 4194303 and 1073741823
        /// characters.
        /// </summary>
        public static bool FitAsText(string? text) => text == null || text.Length <= 2048 * 8 - 1;
        public static bool FitAsMediumText(string? text) => text == null || text.Length <= 512 * 8192 - 1;
        public static bool FitAsLongText(string? text) => text == null || text.Length <= 128 * 1024 * 8192 - 1;
    }
}
