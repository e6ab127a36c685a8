/*
 * Converts between the app's domain value types and the primitive or DateTimeOffset forms stored
 * in Realm. The conversions come in pairs covering dates, times, colours, repeat order, margin
 * minutes, authentication tokens and file sizes.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

using System;
using System.Dynamic;

namespace Garvivik.Client.Repositories.Defaults
{
    public static class RealmConvert
    {
        /// <summary>
        /// Treats the date as midnight at offset zero. Year, month and day are cast to int for the
        /// DateTimeOffset constructor.
        /// </summary>
        public static DateTimeOffset UserDateToDateTimeOffset(this UserDate userDate) =>
            new DateTimeOffset((int)userDate.Year, (int)userDate.Month, (int)userDate.Day, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Adds the time of day to that zero-offset midnight, so a time of 9:30 gives 09:30 at
        /// +00:00 on that day.
        /// </summary>
        public static DateTimeOffset UserDateTimeToDateTimeOffset(this UserDateTime userDateTime) =>
            UserDateToDateTimeOffset(userDateTime.Date) + userDateTime.TimeOfDay.TimeSpan;

        /// <summary>
        /// The Seconds value is stored as is, and IntToUserTime passes the same int back to the
        /// constructor.
        /// </summary>
        public static int UserTimeToInt(this UserTime userTime) => userTime.Seconds;

        public static DateTimeOffset JstClientDateTimeToDateTimeOffset(this JstClientDateTime clientDateTime) =>
             JstClientDateTime.ToDateTimeOffset(clientDateTime);

        public static DateTimeOffset JstServerDateTimeToDateTimeOffset(this JstServerDateTime serverDateTime) =>
             JstServerDateTime.ForClient.ToDateTimeOffset(serverDateTime);

        /// <summary>
        /// Takes year, month and day as read in the value's own offset, dropping the time and the
        /// offset.
        /// </summary>
        public static UserDate DateTimeOffsetToUserDate(this DateTimeOffset dateTime) =>
            new UserDate(dateTime.Year, dateTime.Month, dateTime.Day);

        /// <summary>
        /// DateTime is the clock reading without its offset, so the offset is lost.
        /// </summary>
        public static UserDateTime DateTimeOffsetToUserDateTime(this DateTimeOffset dateTime) =>
            new UserDateTime(dateTime.DateTime);

        public static UserTime IntToUserTime(this int i) => new UserTime(i);

        public static JstClientDateTime DateTimeOffsetToJstClientDateTime(this DateTimeOffset dateTime) =>
             new JstClientDateTime(dateTime);

        /// <summary>
        /// Goes through the ForClient factory, matching the ForClient conversion used on the way
        /// back.
        /// </summary>
        public static JstServerDateTime DateTimeOffsetToJstServerDateTime(this DateTimeOffset dateTime) =>
             JstServerDateTime.ForClient.Create(dateTime);

        /// <summary>
        /// Colour round-trips through its Int32 form.
        /// </summary>
        public static int ColorToInt(this Color color) => color.ToInt32();

        public static Color IntToColor(this int colorValue) => new Color(colorValue);

        public static RepeatOrder IntToRepeatOrder(this int i) => new RepeatOrder(i);

        public static int RepeatOrderToInt(this RepeatOrder repeatOrder) => RepeatOrder.GetRawValue(repeatOrder);

        public static MarginMinutes IntToMarginMinutes(this int i) => new MarginMinutes(i);

        public static int MarginMinutesToInt(this MarginMinutes marginMinutes) => MarginMinutes.UnsafeGetValue(marginMinutes);

        /// <summary>
        /// Unlike the others, this pair is not written as extension methods and must be called
        /// statically.
        /// </summary>
        public static string PlainAuthenticationTokenToString(PlainAuthenticationToken authenticationToken)
            => PlainAuthenticationToken.UnsafeGetValue(authenticationToken);

        public static PlainAuthenticationToken StringToPlainAuthenticationToken(string authenticationToken)
            => new PlainAuthenticationToken(authenticationToken);

        /// <summary>
        /// File size round-trips through its raw long value.
        /// </summary>
        public static long FileSizeToLong(this FileSize fileSize) => FileSize.GetRawValue(fileSize);

        public static FileSize LongToFileSize(this long value) => new FileSize(value);


    }
}
