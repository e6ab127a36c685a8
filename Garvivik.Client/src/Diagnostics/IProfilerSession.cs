#nullable enable

using System;

namespace Garvivik.Client.Diagnostics
{
    /// <summary>
    /// プロファイラのセッションを表現したインタフェースです。
    /// </summary>
    public interface IProfilerSession : IDisposable
    {
        /// <summary>
        /// Opens a timed block; disposing the returned block ends it.
        /// </summary>
        IProfilerBlock Profile(string name, ProfilerCategory category);
        /// <summary>
        /// Child sessions share the category passed in and nest under this session.
        /// </summary>
        IProfilerSession CreateChildSession(string name, ProfilerCategory category);

        /// <summary>
        /// Attaches this session under another existing session, the reverse direction of
        /// CreateChildSession.
        /// </summary>
        void SetParentSession(IProfilerSession parentSession, ProfilerCategory category);

        /// <summary>
        /// プロファイリングセッションの付随情報を記録します。
        /// </summary>
        /// <param name="description">付随情報。</param>
        void SetDescription(string description);

        /// <summary>
        /// プロファイリングしているスレッドの管理情報にスレッドを関連付けます。
        /// </summary>
        /// <param name="threadId">スレッドID。</param>
        /// <returns>
        /// 関連付けのライフタイムを表現した<see cref="IDisposable"/>。
        /// </returns>
        IDisposable AssociateThread(int threadId);

        /// <summary>
        /// セッションを破棄します。
        /// </summary>
        void Discard();
    }
}
#nullable restore
