/*
 * Two async ways to show item creation through a view caller and Android context.
 */
using System.Threading.Tasks;
using Android.Content;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public interface ICalendarItemCreationParameter
    {
        Task ShowAsync(ICalendarItemCreationViewCaller viewCaller, Context context);
        Task ShowAsyncIfAttached(ICalendarItemCreationViewCaller viewCaller, Context context);
    }
}
