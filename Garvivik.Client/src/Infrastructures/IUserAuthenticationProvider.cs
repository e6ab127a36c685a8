namespace Garvivik.Client.Infrastructures
{
    /// <summary>
    /// ユーザ認証情報プロバイダの抽象を表現したインタフェースです。
    /// </summary>
    public interface IUserAuthenticationProvider
    {
        /// <summary>
        /// ユーザ認証情報を取得します。
        /// </summary>
        /// <returns>
        /// ユーザ認証情報。
        /// </returns>
        UserAuthentication GetUserAuthentication();
    }
}
