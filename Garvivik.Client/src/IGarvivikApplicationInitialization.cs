#nullable enable

using System;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;

namespace Garvivik.Client
{
    /// <summary>
    /// アプリケーションの初期化制御の抽象を表現したインタフェースです。
    /// </summary>
    public interface IGarvivikApplicationInitialization
    {
        /// <summary>
        /// カレンダが初期化済みになったのを表す<see cref="Task"/>オブジェクトを取得します。
        /// </summary>
        /// <remarks>
        /// <see cref="InitializeUserAsync"/>に続く<see cref="InitializeCalendar"/>の完了を監視するのに使うことができます。
        /// <see cref="IGarvivikApplicationInitialization.InitializeUserAsync"/>が失敗した場合は
        /// <c>CalendarInitialized</c>は失敗状態になります。
        /// <see cref="InitializeCalendar"/>が失敗した場合と、サーバリクエストのリトライが失敗した場合には失敗しません。
        /// </remarks>
        Task CalendarInitialized { get;  }

        /// <summary>
        /// アプリケーションのロード処理が完了した状態かどうかを取得します。
        /// </summary>
        bool IsLaunched { get; }

        /// <summary>
        /// The handler relates to the IsLaunched state; whether it runs immediately when the app is
        /// already launched is not fixed by this contract.
        /// </summary>
        void RegisterHandlerOnLaunched(Action action);

        /// <summary>
        /// Reports the end of loading, the state that IsLaunched exposes.
        /// </summary>
        void ReportLaunchCompleted();

        /// <summary>
        /// ユーザSSoT読み込みのための初期化を行います。
        /// </summary>
        /// <remarks>
        /// ユーザ初期化に成功した場合は<see cref="IGarvivikApplicationInitialization.CalendarInitialized"/>による完了監視が可能となります。
        /// サーバリクエストのリトライに失敗した場合は<see cref="IGarvivikApplicationInitialization.CalendarInitialized"/>が決して完了しない可能性があります。
        /// </remarks>
        /// <param name="authenticationProvider">認証プロバイダ。</param>
        /// <returns>バックグラウンド処理を表すタスク。</returns>
        Task InitializeUserAsync(IUserAuthenticationProvider authenticationProvider);

        /// <summary>
        /// カレンダ情報を初期化します。
        /// </summary>
        /// <param name="authenticationProvider">認証プロバイダ。</param>
        /// <param name="syncOnLaunched">起動時同期の有無。</param>
        Task InitializeCalendar(IUserAuthenticationProvider authenticationProvider, bool syncOnLaunched = true);

        /// <summary>
        /// Clears the stored initialization result, for example before a different user is
        /// initialized.
        /// </summary>
        void ClearInitializationResult();

        /// <summary>
        /// Returns the profiler session used during initialization, so start-up steps can add
        /// blocks or child sessions to it.
        /// </summary>
        IProfilerSession GetProfilerSession();
    }
}
#nullable restore
