using AndroidX.Work;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Workers
{
    /// <summary>
    /// アプリバックグラウンド遷移ワーカー。
    /// </summary>
    [UsedImplicitly]
    public partial class OnEnterBackgroundWorker : Worker
    {
    }
}
