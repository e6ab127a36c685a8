/*
 * Closed set of migration states modelled as nested subclasses of a base whose constructor is
 * protected, so a status is always one of these types and callers tell them apart by type. Started
 * and Completed carry one read-only value each. Only Error is marked for MessagePack, so it is the
 * one state with a serialized form, its keys fixing the field layout.
 */
using MessagePack;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    /// <summary>
    /// 移行処理の状態。
    /// </summary>
    public class MigrationStatus
    {
        /// <summary>
        /// Protected so only the nested subclasses can create instances.
        /// </summary>
        protected MigrationStatus() { }

        /// <summary>
        /// 移行処理の初期状態を表すためのクラス。
        /// </summary>
        public class Initial : MigrationStatus { }

        /// <summary>
        /// 移行処理が開始されたもののまだ実処理が実行されていない状態を表すためのクラス。
        /// </summary>
        /// <param name="guidePageUrl">移行ガイドのURL。</param>
        public class Started : MigrationStatus
        {
            public string GuidePageUrl { get; }

            public Started(string guidePageUrl) => GuidePageUrl = guidePageUrl;
        }

        /// <summary>
        /// 移行処理が実行中である状態を表すためのクラス。
        /// </summary>
        public class Running : MigrationStatus { }

        /// <summary>
        /// クリーンアップを実行中の状態を表すためのクラス。
        /// </summary>
        public class Finishing : MigrationStatus { }

        /// <summary>
        /// 移行処理が完了した状態を表すためのクラス。
        /// </summary>
        /// <param name="loggedIn">マイグレーション完了時にログイン可能な状態であるかどうか</param>
        public class Completed : MigrationStatus
        {
            public bool LoggedIn { get; }
            public Completed(bool loggedIn) => LoggedIn = loggedIn;
        }

        /// <summary>
        /// 移行処理でエラーが発生したことを表すためのクラス。
        /// </summary>
        [MessagePackObject]
        public class Error : MigrationStatus
        {
            /// <summary>
            /// Keys 0 to 5 define the serialized layout; renumbering or reusing a key breaks
            /// reading data written with the old layout.
            /// </summary>
            [Key(0)]
            public MigrationUserAction UserAction { get; set; }
            [Key(1)]
            public UserId? UserId { get; set; }
            [Key(2)]
            public UserClientId? UserClientId { get; set; }
            [Key(3)]
            public string EmailAddress { get; set; }
            [Key(4)]
            public string ScreenName { get; set; }
            [Key(5)]
            public string SessionId { get; set; }
            
            /// <summary>
            /// A parameterless constructor plus settable properties lets a deserializer create the
            /// object and then fill each keyed property.
            /// </summary>
            public Error() { }

            /// <summary>
            /// Sets every keyed property at once when the error is built in code rather than
            /// deserialized.
            /// </summary>
            public Error(MigrationUserAction userAction,
                         UserId? userId,
                         UserClientId? userClientId,
                         string emailAddress,
                         string screenName,
                         string sessionId)
            {
                UserAction = userAction;
                UserId = userId;
                UserClientId = userClientId;
                EmailAddress = emailAddress;
                ScreenName = screenName;
                SessionId = sessionId;
            }
        }
    }
}
