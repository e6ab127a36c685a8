#nullable enable

namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Values start at 1 so an unset zero is never taken for a kind of error.
    /// </summary>
    public enum ErrorResponseType
    {
        /// <summary>
        /// Checked before the status code, so it decides the client's error handling.
        /// </summary>
        Domain = 1, // クライアントは HTTP ステータスコードにかかわらずこの値が送られたら Error または ErrorResponse で対応する
        Critical = 2, // クライアントは HTTP ステータスコードにかかわらずこの値が送られたら CriticalError で対応する
    }
}
