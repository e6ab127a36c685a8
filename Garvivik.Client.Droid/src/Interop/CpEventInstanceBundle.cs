/*
 * Wraps one row from an Instances query as an instance and its event, both sharing the same
 * ContentValues. The combined Projection lists the instance columns first and then the event
 * columns. The two URI helpers build the time-range and search forms of the Instances URI with
 * begin and end in Unix milliseconds.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Net;
using Android.Provider;
using Garvivik.Shared.Linq;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Interop {
    /// <summary>
    /// イベントとそのインスタンスをまとめて参照する
    /// Androidの仕様書を読むと理解できるように、イベントとそのインスタンスは非常に深く関連した
    /// 機構があり、効率よくコードを実装するにはセットで参照した方がよいケースがある。
    /// </summary>
    public class CpEventInstanceBundle
    {
        public static CalendarProviderUri ContentUri { get; } = new CalendarProviderUri(CalendarContract.Instances.ContentUri);

        public static CalendarProviderUri ContentUriForTerm(DateTimeOffset begin, DateTimeOffset end) =>
            ContentUri.AppendId(begin.ToUnixTimeMilliseconds()).AppendId(end.ToUnixTimeMilliseconds());

        public static CalendarProviderUri ContentUriForSearch(DateTimeOffset begin, DateTimeOffset end, string searchString) => new CalendarProviderUri(CalendarContract.Instances.ContentSearchUri).AppendId(begin.ToUnixTimeMilliseconds()).AppendId(end.ToUnixTimeMilliseconds()).AppendPath(searchString);

        /// <summary>
        /// InstancesとEventsのProjectionを連結したものです。
        /// </summary>
        public static readonly string[] Projection = CpInstance.Projection.Concat(CpEvent.Projection).ToArray();

        public CpInstance Instance { get; }
        public CpEvent Event { get; }

        /// <summary>
        /// 結果のIContentValuesからインスタンスを作成します。<see cref="Projection"/>
        /// と<see cref="CpInstance.Projection"/>と<see cref="CpEvent.Projection"/>の、
        /// どちらを指定しても上手く動くように実装しています。
        /// </summary>
        public CpEventInstanceBundle(ContentValues content)
        {
            Instance = new CpInstance(content);
            // The event id comes from the instance's event_id column, because _id in an Instances
            // row identifies the instance. Since both wrappers share one ContentValues, event
            // setters also change what Instance reads.
            Event = new CpEvent(content, this.Instance.EventId);
        }
    }
}
