/*
 * Updates a set of app widget ids asynchronously using the Android widget manager and a
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.Appwidget;
using Android.Content;

namespace Garvivik.Client.Droid.Views
{
    public interface IGarvivikWidgetUpdater
    {
        Task UpdateAsync(AppWidgetManager widgetManager, Context context, int[] widgetIds, CancellationToken cancellationToken);
    }
}
