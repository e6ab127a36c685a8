using Android.Database;
using Garvivik.Client.Droid.Messages;
using Garvivik.Shared;
using Microsoft.Extensions.DependencyInjection;

namespace Garvivik.Client.Droid.Interop
{
    public class CalendarProviderContentObserver : ContentObserver, Garvivik.Client.Droid.Views.Components.ICleanable
    {
        /// <inheritdoc />
        public override bool DeliverSelfNotifications()
        {
            // Returning true lets this observer also receive changes the app itself makes to the
            // calendar.
            return true;
        }
    }
}
