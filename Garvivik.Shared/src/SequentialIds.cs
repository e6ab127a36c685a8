/*
 * Describes a block of consecutive long IDs by its first ID and a count, and converts it to and
 * from a short bracketed text. The indexer yields firstId + index, so [100:3] stands for 100, 101
 * and 102. Deserialize reads the first two digit runs it finds and rebuilds the value through the
 * constructor, so negative values are rejected there. Any parse or range error comes back as a
 * message in OperationResult instead of being thrown.
 */
using System;
using System.Text.RegularExpressions;

namespace Garvivik.Shared
{
    /// <summary>
    /// 連続したID群の先頭のID。
    /// </summary>
    public readonly struct SequentialIds
    {
        private static readonly Regex _regex = new Regex(@"\d+");
        private static readonly SequentialIds _empty;

        private readonly long _firstId;

        public SequentialIds(long firstId, int count)
        {
            if (firstId < 0) { throw new ArgumentOutOfRangeException(nameof(firstId)); }
            if (count < 0) { throw new ArgumentOutOfRangeException(nameof(count)); }

            _firstId = firstId;
            Count = count;
        }

        /// <summary>
        /// 取得した個数
        /// </summary>
        public int Count { get; }

        public long this[int index]
        {
            get
            {
                if (index < 0) { throw new ArgumentOutOfRangeException(nameof(index)); }
                if (index >= Count) { throw new ArgumentOutOfRangeException(nameof(index)); }

                // Valid indexes run from 0 to Count - 1, so a Count of 0 makes every index throw.
                return _firstId + index;
            }
        }

        public string Serialize()
        {
            return $"[{_firstId}:{Count}]";
        }

        public static OperationResult<SequentialIds> Deserialize(string str)
        {
            try
            {
                // Fewer than two digit runs makes matches[1] throw, and that error ends up in the
                // catch below like any other.
                var matches = _regex.Matches(str);
                var firstId = long.Parse(matches[0].Value);
                var count = int.Parse(matches[1].Value);

                return new OperationResult<SequentialIds>(new SequentialIds(firstId, count));
            }
            catch (Exception ex)
            {
                return new OperationResult<SequentialIds>(ex.Message);
            }
        }
    }
}
