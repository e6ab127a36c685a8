/*
 * Fixed resource values for the client: three page addresses on one web host, one address on
 * another site, and Japanese user-facing messages for network failure, an invalid email address
 * and unexpected errors. Each message is an expression-bodied property that returns its literal on
 * every read.
 */
namespace Garvivik.Client
{
    public static class GarvivikResources
    {
        public static readonly string TermsUrl = "https://planner.example/welcome/terms";
        public static readonly string PrivacyPolicyUrl = "https://planner.example/welcome/privacy";
        public static readonly string NotationUrl = "https://planner.example/welcome/notation";
        public static readonly string SmartPassApeal = "https://pass.auone.jp/main/";

        public static class Messages
        {
            public static string NetworkError => "通信に失敗しました。通信環境を確認して再度お試しください。";

            public static string NetworkErrorTitle => "通信に失敗しました。通信環境をご確認ください。";

            public static string EmailAddressValidationFailed => "正しいメールアドレスを入力してください。";

            public static string UnknownError => "予期しないエラーが発生しました。運営にお問い合わせください。";
        }
    }
}
