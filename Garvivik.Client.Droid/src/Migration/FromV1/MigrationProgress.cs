/*
 * Immutable progress value expressed as completed work over total work, built either from explicit
 * counts or from a migration phase. For a phase, the total comes from the number of names in the
 * phase enum, computed once and cached in a static field shared by all instances.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    /// <summary>
    /// 移行処理全体の進捗状況を表現するクラス。
    /// </summary>
    public readonly struct MigrationProgress
    {
        /// <summary>
        /// Filled lazily by the first phase-based constructor call and reused afterwards.
        /// </summary>
        private static int? _totalPhases;

        /// <summary>
        /// 作業の量。
        /// </summary>
        private readonly int _totalWorks;

        /// <summary>
        /// _totalWorksのうちの、現在実行済みの数。
        /// </summary>
        private readonly int _currentWorks;

        /// <summary>
        /// 現在地が全体の何パーセントに相当するか。0～1の値が返される。
        /// </summary>
        public float Value
        {
            get
            {
                // Avoids division by zero, so Zero reports 0 instead of NaN.
                if (_totalWorks == 0)
                {
                    return 0;
                }

                // For example 3 of 4 gives 0.75; there is no clamping, so counts outside the total
                // pass straight through.
                return (float)_currentWorks / _totalWorks;
            }
        }

        /// <summary>
        /// <paramref name="totalWorks"/> の量 のうち、<paramref name="currentWorks"/> の量が進行しているか、を表現するインスタンスを初期化する。
        /// </summary>
        public MigrationProgress(int totalWorks, int currentWorks)
        {
            _totalWorks = totalWorks;
            _currentWorks = currentWorks;
        }

        /// <summary>
        /// 移行時のフェーズから現在位置を初期化する。
        /// </summary>
        public MigrationProgress(AndroidV1ToV4MigrationPhase phase)
        {
            if (_totalPhases == null)
            {
                // The total is the name count minus one; with five names it is 4, so a phase whose
                // numeric value is 2 gives 2 / 4 = 0.5.
                _totalPhases = Enum.GetNames(typeof(AndroidV1ToV4MigrationPhase)).Length - 1;
            }
            
            _totalWorks = _totalPhases.Value;
            _currentWorks = (int)phase;
        }
        
        /// <summary>
        /// 初期状態を表すインスタンスを返す。
        /// </summary>
        public static MigrationProgress Zero => new MigrationProgress(0, 0);
    }
}
