#nullable enable

using System;

namespace Garvivik.Client.Diagnostics
{
    /// <summary>
    /// プロファイラのブロック要素を表現したインタフェースです。
    /// </summary>
    public interface IProfilerBlock : IDisposable
    {
        /// <summary>
        /// プロファイリングブロックの付随情報を記録します。
        /// </summary>
        /// <param name="description">付随情報。</param>
        /// <returns>This block, so the call can be chained.</returns>
        IProfilerBlock SetDescription(string description);
    }
}
#nullable restore
