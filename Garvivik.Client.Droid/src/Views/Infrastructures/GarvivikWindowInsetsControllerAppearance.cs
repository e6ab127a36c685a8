using System;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// Values are distinct bits, so they combine with |. None is 0.
    /// </summary>
    [Flags]
    public enum GarvivikWindowInsetsControllerAppearance
    {
        None = 0,

        /// <summary>
        /// ステータスバーを隠すフラグ。
        /// </summary>
        HideStatusBar = 1,

        /// <summary>
        /// ナビゲーションバーを隠すフラグ。
        /// </summary>
        HideNavigationBar = 2,

        /// <summary>
        /// ステータスバーを明るいものとして設定するフラグ。
        /// </summary>
        LightStatusBar = 4,
    }
}
