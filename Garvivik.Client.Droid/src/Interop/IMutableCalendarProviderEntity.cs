/*
 * An entity's pending changes as ContentValues, plus its target URIs; ApplyResult takes back a
 * result Uri, and ClearChangedValues resets the changes.
 */
using Android.Content;
using Android.Net;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;

namespace Garvivik.Client.Droid.Interop
{
    public interface IMutableCalendarProviderEntity
    {
        CalendarProviderUri ContentUri { get; }
        CalendarProviderUri ContentUriWithId { get; }

        void ApplyResult(Uri result);

        [NotNull]
        ContentValues GetChangedValues();

        void ClearChangedValues();
    }
}
