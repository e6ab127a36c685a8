namespace Garvivik.Shared.Logics
{
    /// <summary>
    /// ユーザの制限。
    /// </summary>
    public class UserLimitations
    {
        /// <summary>
        /// テンプレートプロジェクトを除外した、アクティブなプロジェクトの最大件数。
        /// </summary>
        public static readonly int MaxProjectCount = 10;
    }
}
