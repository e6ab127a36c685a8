#nullable enable

using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Interop;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Introduction;
using Garvivik.Client.Logics.Procedures.User;
using Garvivik.Client.Notifications;
using Garvivik.Client.Packaging;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Client.Themes;
using Garvivik.Shared;

namespace Garvivik.Client
{
    /// <summary>
    /// アプリケーションの抽象インタフェースです。
    /// </summary>
    public interface IGarvivikApplication : IDisposable
    {
        /// <summary>
        /// クライアントアプリケーションのバージョンを取得します。
        /// </summary>
        AppVersion Version { get; }

        /// <summary>
        /// APIエンドポイントを取得します。
        /// </summary>
        string ApiEndpoint { get; }

        /// <summary>
        /// 静的アセットエンドポイントを取得します。
        /// </summary>
        string StaticAssetsEndpoint { get; }

        /// <summary>
        /// デバイス固有のスケジューラを取得します。
        /// </summary>
        CustomSchedulers Schedulers { get; }

        /// <summary>
        /// 時刻情報取得機構を取得します。
        /// </summary>
        ClockProvider Clock { get; }

        /// <summary>
        /// ユーザセッションの初期化機構を取得します。
        /// </summary>
        IGarvivikApplicationInitialization Initialization { get; }

        /// <summary>
        /// パッケージ管理機構を取得します。
        /// </summary>
        PackageManager PackageManager { get; }

        /// <summary>
        /// 通知バインディング情報を取得します。
        /// </summary>
        GarvivikNotification GarvivikNotification { get; }

        /// <summary>
        /// テーマ管理機構を取得します。
        /// </summary>
        GarvivikTheme Theme { get; }

        /// <summary>
        /// OSのカレンダサービス管理機構を取得します。
        /// </summary>
        ExternalCalendarService ExternalCalendarService { get; }

        /// <summary>
        /// 現在のカレンダ状態に対する参照を取得します。
        /// </summary>
        Calendar Calendar { get; }

        /// <summary>
        /// The item focus is exposed beside Calendar; what it holds and how it tracks the calendar
        /// are not defined by this contract.
        /// </summary>
        CalendarItemFocus CalendarItemFocus { get; }
        /// <summary>
        /// 静的な永続化ストレージ機構を取得します。
        /// </summary>
        StaticRepositories Repositories { get; }

        /// <summary>
        /// アナリティクスによる追跡機構を取得します。
        /// </summary>
        IAnalyticsTracker AnalyticsTracker { get; }

        /// <summary>
        /// メトリクス収集機構を取得します。
        /// </summary>
        IMetricsCollector MetricsCollector { get; }

        /// <summary>
        /// システム通知機構を取得します。
        /// </summary>
        ISystemNotifier SystemNotifier { get; }

        /// <summary>
        /// 非揮発性機構を取得します。
        /// </summary>
        IPreferencesStorage PreferencesStorage { get; }

        /// <summary>
        /// 揮発性機構を取得します。
        /// </summary>
        IVolatileStorage VolatileStorage { get; }

        /// <summary>
        /// パス情報を取得します。
        /// </summary>
        GarvivikDirectories Directories { get; }

        /// <summary>
        /// ファイル処理管理機構を取得します。
        /// </summary>
        AttachmentFileOperator AttachmentFileOperator { get; }

        /// <summary>
        /// プレミアムプラン一覧を取得します。
        /// </summary>
        PlanCollection Plans { get; }

        /// <summary>
        /// ユーザコンテキストを取得します。
        /// </summary>
        IUserContext? UserContext { get; }

        /// <summary>
        /// Commerce service for binding billing-system products to in-house commodities; its Start
        /// is declared separately from the activation calls on that interface.
        /// </summary>
        ICommerceService CommerceService { get; }

        /// <summary>
        /// Update notification sits with the other app-wide services; what triggers it is not
        /// defined by this contract.
        /// </summary>
        UpdateNotification UpdateNotification { get; }

        /// <summary>
        /// <see cref="UserContext"/>が初期化済みかどうかを取得します。
        /// </summary>
        bool HasUserContextInitialized { get; }

        /// <summary>
        /// ユーザ情報が初期化済みかどうかを取得します。
        /// </summary>
        bool HasUserInitialized { get; }

        /// <summary>
        /// カレンダの開始処理の呼び出しが完了しているかどうかを取得します。
        /// </summary>
        bool HasCalendarStarted { get; }

        // ReSharper disable once InconsistentNaming
        DeviceInfo GetDeviceInfo();

        /// <summary>
        /// ログアウトに際した後始末を行います。
        /// </summary>
        void CleanForLogout();

        /// <summary>
        /// バックグラウンドで継続中のネットワーク活動状態を報告します。
        /// </summary>
        /// <param name="inProgress">継続中かどうかを表す値。</param>
        void ReportBackgroundNetworkActivityState(bool inProgress);

        /// <summary>
        /// The archive may be null, so callers must handle having nothing to attach to a report.
        /// </summary>
        Task<byte[]?> CreateApplicationDataArchiveForReportAsync();

        /// <summary>
        /// バックグラウンドタスクを開始します。
        /// </summary>
        /// <remarks>
        /// 開始時点のプロセスライフサイクルと共有するトークンをバックグラウンドタスクに渡します。ライフサイクルが終了した場合 <paramref name="estimatedTimeToCancel"/>
        /// に指定された秒数を掛けて待ったのち強制Abortを行います。
        /// </remarks>
        /// <param name="name">タスク名。</param>
        /// <param name="action">バックグラウンドタスクの処理クロージャ。</param>
        /// <param name="estimatedTimeToCancel">キャンセル処理の完了までにかかる見積り時間。</param>
        /// <returns>
        /// バックグラウンドタスクの<see cref="Task"/>。
        /// </returns>
        Task RunBackgroundTaskAsync([NotNull] string name, [NotNull] Func<CancellationToken, Task> action, TimeSpan estimatedTimeToCancel = default);

        /// <summary>
        /// 通常シャットダウンの制御を行います。
        /// </summary>
        void Shutdown();

        /// <summary>
        /// クリティカルなエラー状態になったことをハンドルします。
        /// </summary>
        /// <param name="throwAction">並行して行われている処理をトリガーとしている場合にスロー地点を造成するデリゲート。</param>
        /// <remarks>
        /// クリティカルなエラー状態になった場合、同期処理等の呼出元の終了を待たずに同期的にアプリケーション状態を終了する必要があります。
        /// </remarks>
        void AbortWithException([NotNull] Action throwAction);

        // ReSharper disable once InconsistentNaming
        UserClientId GetValidUserClientId();

        // UserContextとは独立
        UserCreation CreateUserCreation();
        /// <summary>
        /// Like CreateUserCreation, this factory is declared without reference to UserContext.
        /// </summary>
        UserClientEdit CreateUserClientEdit();

        /// <summary>
        /// The updater is created for the calendar passed in, which need not be the Calendar
        /// property.
        /// </summary>
        CalendarUpdater CreateCalendarUpdater(Calendar calendar);
        /// <summary>
        /// Returns a fresh onboarding flow each call; the contract does not say whether instances
        /// share state.
        /// </summary>
        IOnboarding CreateOnboarding();
    }
}
#nullable restore
