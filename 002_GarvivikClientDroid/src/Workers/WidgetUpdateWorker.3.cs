using AndroidX.Work;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Workers
{
    /// <summary>
    /// UsedImplicitly marks the class as created by WorkManager through reflection, not by direct
    /// references in code.
    /// </summary>
    [UsedImplicitly]
    public partial class WidgetUpdateWorker : Worker
    {
    }
}
