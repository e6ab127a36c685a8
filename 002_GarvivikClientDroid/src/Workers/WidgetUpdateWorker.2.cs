using AndroidX.Work;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Workers;

/// <summary>
/// Marked as used because WorkManager creates it by reflection, not by direct code.
/// </summary>
[UsedImplicitly]
public partial class WidgetUpdateWorker : Worker
{
}
