#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    ///<summary>
    ///登録種別
    ///</summary>
    public enum RegistrationType
    {
        /// <summary>
        /// 利用開始登録（ユーザー登録）が未完了
        /// </summary>
        Unregistered = 1, // 0 が真値にならないように。Orleans との相性問題？

        /// <summary>
        /// 利用開始登録（ユーザー登録）が完了済み
        /// </summary>
        Registered = 2,
    }
}
