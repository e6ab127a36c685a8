/*
 * Sync request for one client's settings row, keyed by UserClientId. The key is a plain value,
 * while every setting is wrapped in RequestProperty. It builds on SynchronizationRequestBase and
 * exposes its key through IIdentifiable.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserClientPreferenceRequest : SynchronizationRequestBase, IIdentifiable<UserClientId>
    {
        /// <summary>
        /// [PK]
        /// ユーザークライアントID
        /// </summary>
        public UserClientId UserClientId { get; set; }

        /// <summary>
        /// テーマID
        /// </summary>
        public RequestProperty<ThemeId> ThemeId { get; set; }

        /// <summary>
        /// アナウンス表示設定
        /// </summary>
        public RequestProperty<bool> AnnouncementEnabled { get; set; }

        /// <summary>
        /// プロモーション表示設定
        /// </summary>
        public RequestProperty<bool> PromotionEnabled { get; set; }

        /// <summary>
        /// パスコードロック設定フラグ
        /// </summary>
        public RequestProperty<bool> PasscodeEnabled { get; set; }

        /// <summary>
        /// カレンダーの帯の高さ
        /// </summary>
        public RequestProperty<CalendarBandSize> CalendarBandSize { get; set; }

        /// <summary>
        /// 属性
        /// </summary>
        public RequestProperty<UserClientPreferenceAttributes> Attributes { get; set; }

        public RequestProperty<BiometricLockStatus> BiometricLockStatus { get; set; }

        /// <summary>
        /// Explicit implementation, so ObjectId is reachable only through an
        /// IIdentifiable&lt;UserClientId&gt; reference. It returns the key property as it is, so
        /// the key's type and the interface argument must change together.
        /// </summary>
        UserClientId IIdentifiable<UserClientId>.ObjectId => UserClientId;
    }
}
