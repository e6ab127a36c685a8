namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// API エラー時のレスポンスフォーマット。
    /// </summary>
    public class ErrorResponse
    {
        /// <summary>
        /// API 開発者向けのエラーメッセージ。
        /// ユーザーには見せない想定。
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// エラーメッセージに一致する一意のコード。
        /// エラー内容を調べるのに使う。
        /// ユーザーにも見せる事がある。
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// エラーの種類。
        /// View には関係ないが、クライアントやサーバーのエラー処理の分岐に使う。
        /// 例えば、ネットワーク復帰後にリトライすればいいエラーは別扱いにしたり。
        /// </summary>
        public ErrorResponseType ErrorType { get; set; }
    }

    /// <summary>
    /// Error response that also carries a typed payload. It serializes the base fields plus Body.
    /// </summary>
    public class ErrorResponse<TResponse> : ErrorResponse
    {
        public TResponse Body { get; set; }
    }
}
