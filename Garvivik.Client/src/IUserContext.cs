#nullable enable

using System;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Stamps;
using Garvivik.Shared;

namespace Garvivik.Client
{
    /// <summary>
    /// ユーザコンテキストを抽象化したインタフェースです。
    /// </summary>
    public interface IUserContext : IUserAuthenticationProvider, IDisposable
    {
        /// <summary>
        /// ユーザIDを取得します。
        /// </summary>
        UserId UserId { get; }

        /// <summary>
        /// クライアントIDを取得します。
        /// </summary>
        UserClientId UserClientId { get; }

        /// <summary>
        /// メールアドレスを取得します。
        /// </summary>
        string EmailAddress { get; }

        /// <summary>
        /// 登録種別を取得します。
        /// </summary>
        IReadOnlyReactiveProperty<RegistrationType> RegistrationType { get; }

        /// <summary>
        /// ユーザレベルの広告非表示状態を取得します。
        /// </summary>
        IReadOnlyReactiveProperty<bool> UserIsAdHidden { get;  }

        /// <summary>
        /// 合成された広告非表示状態を取得します。
        /// </summary>
        /// <remarks>
        /// プレミアムプランが有効であって広告非表示がユーザレベルで有効である場合のみ広告非表示状態となります。
        /// </remarks>
        IReadOnlyReactiveProperty<bool> IsAdHidden { get;  }

        /// <summary>
        /// パスコード/生体認証による解錠機構の有効状態を取得します。
        /// </summary>
        IReadOnlyReactiveProperty<bool> IsPasscodeEnabled { get; }

        /// <summary>
        /// プレミアムプランの状態を取得します。
        /// </summary>
        UserPlanStatus PlanStatus { get; }

        /// <summary>
        /// スタンプセットの拡張購入状態を取得します。
        /// </summary>
        UserStampSetStatus StampSetStatus { get; }

        /// <summary>
        /// テーマの拡張購入状態を取得します。
        /// </summary>
        UserThemeStatus ThemeStatus { get; }

        /// <summary>
        /// スタンプセットコレクションへの参照を取得します。
        /// </summary>
        GarvivikStampSetCollection StampSets { get; }

        /// <summary>
        /// 特別オブジェクト一覧を取得します。
        /// </summary>
        UserSpecialObjectIds SpecialObjectIds { get; }

        /// <summary>
        /// ユーザ環境設定オブジェクトを取得します。
        /// </summary>
        UserPreference UserPreference { get; }

        /// <summary>
        /// ユーザアプリケーション設定を取得します。
        /// </summary>
        UserAppPreference UserAppPreference { get; }

        /// <summary>
        /// ユーザクライアント設定を取得します。
        /// </summary>
        UserClientPreference UserClientPreference { get; }


        /// <summary>
        /// Default reminders and the daily reminder preference are separate objects held per user.
        /// </summary>
        DefaultReminders DefaultReminders { get; }
        DailyReminderPreference DailyReminderPreference { get; }

        /// <summary>
        /// Holds the user's default label definition for calendars.
        /// </summary>
        DefaultCalendarLabelDefinitionPreference DefaultCalendarLabelDefinitionPreference { get; }

        /// <summary>
        /// ユーザコンテキストの情報を最新化します。
        /// </summary>
        void Refresh();
    }
}
#nullable restore
