/*
 * Collapses a set of overlay requests into one: the highest-priority request is returned, and
 * every other request is attached to it, in priority order, as its pending queue.
 */
using System.Linq;
using Garvivik.Client.Droid.Serialization.MessagePack;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// <see cref="OverlayActivityArgs"/> に関する拡張メソッドを提供します。
    /// </summary>
    public static class OverlayActivityArgsExtensions
    {
        /// <summary>
        /// 引数のコレクションからもっとも優先度の高い <see cref="OverlayActivityArgs"/> のみを取り出します。
        /// 優先度が同じ場合は <see cref="OverlayActivityArgs"/> の配列へ格納された順番の先頭に近いものを返します。
        /// </summary>
        /// <param name="args">コレクション。</param>
        /// <returns><see cref="OverlayActivityArgs"/>。引数が空なら null。</returns>
        public static OverlayActivityArgs MergeByPriority(this System.Collections.Generic.IEnumerable<OverlayActivityArgs> args)
        {
            // OrderByDescending is a stable sort, so ties keep their input order: priorities [1,
            // 3, 3] give the first 3, then the second 3, then the 1.
            var argsArray = args.OrderByDescending(x => x.Priority).ToArray();

            if(argsArray.IsEmpty())
            {
                return null;
            }

            var head = argsArray[0];

            if(argsArray.Length == 1)
            {
                return head;
            }

            // Any PendingArgs already on head is replaced, not merged.
            head.PendingArgs = argsArray.Skip(1).ToReadOnlyAbstractList();

            return head;
        }
    }
}
