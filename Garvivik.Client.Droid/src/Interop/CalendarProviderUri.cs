/*
 * Wraps an Android content URI for the calendar provider; each method builds a new wrapper and
 * leaves the current one unchanged.
 */
using System;
using Android.Content;
using Android.Provider;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Interop
{
    public class CalendarProviderUri
    {
        public Android.Net.Uri Value { get; }
        public CalendarProviderUri(Android.Net.Uri value)
        {
            Value = value;
        }

        public CalendarProviderUri AppendId(long id) => new(ContentUris.WithAppendedId(Value, id));

        public CalendarProviderUri AppendPath(string path) => new(Value.BuildUpon().AppendPath(path).Build());

        /// <summary>
        /// Adds caller_is_syncadapter=true plus the account name and type, the query parameters the
        /// Android calendar provider expects on calls made as a sync adapter.
        /// </summary>
        public CalendarProviderUri ToSyncAdapter(string accountName, string accountType)
            => new(Value.BuildUpon().AppendQueryParameter("caller_is_syncadapter", "true")
                .AppendQueryParameter("account_name", accountName)
                .AppendQueryParameter("account_type", accountType)
                .Build());
    }
}
