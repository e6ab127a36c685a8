/*
 * Wraps the Android calendar content provider behind read and write operations on calendars,
 * events, instances and reminders. The public methods build selection strings with "?"
 * placeholders and matching argument arrays. They pass these to the nested
 * SafeQueryContentProviderClient, which owns the one provider client, streams cursor rows as
 * ContentValues and acquires a new client once if the provider process has died. Every instance
 * query is limited to a window from one day before CalendarProviderBridge.FirstDate to one day
 * after LastDate. Removing one occurrence or the tail of a recurring series is done by adding or
 * updating cancelled exception events and rewriting the series rule, not by deleting rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Interop
{
    public class CalendarProviderRepository : ICalendarProviderRepository, IDisposable
    {
        /// <summary>
        /// Created in the constructor and shared by every method; it is closed only through
        /// Dispose.
        /// </summary>
        private readonly SafeQueryContentProviderClient _client;

        public CalendarProviderRepository(ContentResolver contentResolver)
        {
            // The wrapper acquires the provider client at once. If none is available,
            // QueryCalendars yields nothing, but every other operation throws through
            // ClientReference.
            _client = new SafeQueryContentProviderClient(contentResolver);
        }

        public IReadOnlyList<CpCalendar> GetCalendars()
        {
            // A null selection and null arguments match every calendar row. ToArray reads the
            // whole cursor, so it is closed before this returns.
            return _client.QueryCalendars(null, null).ToArray();
        }

        public CpEvent GetSchedule(CalendarProviderEventIdentifier id)
        {
            // Matches the events primary key, so there is at most one row; returns null when the
            // event is not found.
            return _client.QueryEvents("_id = ?", new[] { id.ToString() }).FirstOrDefault();
        }

        public CpEventInstanceBundle GetSchedule(CalendarProviderInstanceIdentifier id)
        {
            // The column is qualified with the Instances table so that the instance row's own id
            // is compared, not a joined column of the same name.
            return _client.QueryEventInstanceBundles("Instances._id = ?", new[] { id.ToString() }).FirstOrDefault();
        }

        public CpEventInstanceBundle GetSchedule(CalendarProviderEventIdentifier identifier, DateTimeOffset instanceTime)
        {
            // Window edges are one day beyond FirstDate and LastDate, in the user's time. A time
            // outside them returns null without querying, because the instance URI is built only
            // for that window.
            DateTimeOffset minimumDate = (CalendarProviderBridge.FirstDate.AddDays(-1)).ToUserDateTime().ToDateTimeOffset();
            DateTimeOffset maximumDate = (CalendarProviderBridge.LastDate.AddDays(1)).ToUserDateTime().ToDateTimeOffset();

            if (instanceTime < minimumDate || instanceTime > maximumDate)
            {
                return null;
            }

            // AND binds tighter than OR, so there are two alternatives: rows with no original_id
            // whose begin equals the time, and rows with an original_id whose originalInstanceTime
            // equals it. Both compare epoch milliseconds, and the id and time are passed twice
            // because each alternative has its own placeholders.
            var cpEventInstanceBundles = _client.QueryEventInstanceBundles("event_id = ? AND original_id IS NULL AND begin = ? OR event_id = ? AND original_id IS NOT NULL AND originalInstanceTime = ?", new[] { identifier.ToString(), instanceTime.ToUnixTimeMilliseconds().ToString(), identifier.ToString(), instanceTime.ToUnixTimeMilliseconds().ToString() }).ToArray();
            return cpEventInstanceBundles.FirstOrDefault();
        }

        public CpEventInstanceBundle GetFirstScheduleByEventStart(DateTimeOffset start, CalendarProviderCalendarIdentifier[] calendarIds)
        {
            // Same window check as above; a start outside it returns null without querying.
            DateTimeOffset minimumDate = (CalendarProviderBridge.FirstDate.AddDays(-1)).ToUserDateTime().ToDateTimeOffset();
            DateTimeOffset maximumDate = (CalendarProviderBridge.LastDate.AddDays(1)).ToUserDateTime().ToDateTimeOffset();

            if (start < minimumDate || start > maximumDate)
            {
                return null;
            }

            // One "?" is emitted per calendar, and the start time is put first so the placeholders
            // and arguments line up. For example, two calendars give "dtstart = ? AND calendar_id
            // IN (?, ?)" with three arguments. dtstart is the event's own start column, so a
            // recurring series matches only on its first start.
            return _client.QueryEventInstanceBundles("dtstart = ? AND calendar_id IN (" + calendarIds.Select(x => "?").JoinString(", ") + ")", new[] { start.ToUnixTimeMilliseconds().ToString() }.Concat(calendarIds.Select(x => x.ToString())).ToArray()).FirstOrDefault();
        }

        public CpEventInstanceBundle GetFirstScheduleByEventId(CalendarProviderEventIdentifier id)
        {
            // Sorting by begin makes FirstOrDefault the earliest occurrence inside the window.
            return _client.QueryEventInstanceBundles("Instances.event_id = ?", new[] { id.ToString() }, "begin").FirstOrDefault();
        }

        public IEnumerable<CpEventInstanceBundle> GetSchedulesByEventId(CalendarProviderEventIdentifier id)
        {
            // Collects the event's own id plus the id of every exception event whose original_id
            // points to it, so occurrences stored as separate rows are included.
            var ids = _client.QueryEvents("_id = ? OR original_id = ?", new[] { id.ToString(), id.ToString() }).Select(x => x.Id.ToString()).ToArray();
            // Nothing is materialized here. The query runs, and its cursor stays open, only while
            // the caller enumerates.
            return _client.QueryEventInstanceBundles("event_id IN (" + ids.Select(x => "?").JoinString(", ") + ")", ids, "begin");
        }

        public IReadOnlyList<CpEventInstanceBundle> GetSchedules(DateTimeOffset startDate, DateTimeOffset endDate, CalendarProviderCalendarIdentifier[] calendarIds)
        {
            //不正なインスタンスパターンが存在するが Interop.Android 側のバグなのか内容までは追跡できていない
            //（繰り返しで UNTIL が切り捨てられているデータが連続していて、後続のインスタンスは EXDATE で排除されるはずの当該インスタンスが生成される）
            //対策として欠落した UNTIL が存在した場合のみ表示するロジックを挟むことで偽装を行う
            var events = _client.QueryEvents(null, null).ToDictionary(x => x.Id);

            // The whole event table is read first and keyed by id. An instance of a recurring
            // event is kept unless its event row has an UNTIL and the instance's clock time begins
            // after it. For example, an instance beginning the day after UNTIL is dropped.
            // Instances with no rule, no event row or no UNTIL all pass. startDate and endDate are
            // clamped to the window by the wrapper.
            return _client.QueryEventInstanceBundles(startDate, endDate, "calendar_id IN (" + calendarIds.Select(x => "?").JoinString(", ") + ")", calendarIds.Select(x => x.ToString()).ToArray()).Where(x =>
            {
                if (x.Event.RecurrenceRule == null)
                    return true;
                if (!events.TryGetValue(x.Event.Id, out var eventEntity))
                    return true;
                if (eventEntity.RecurrenceRule?.Until == null)
                    return true;
                return x.Instance.Begin.DateTime <= eventEntity.RecurrenceRule.Until.Value;
            }).ToArray();
        }

        public IReadOnlyList<CpReminder> GetReminders(CalendarProviderEventIdentifier id)
        {
            // Reminders are linked to events by event_id; the result is read fully before
            // returning.
            return _client.QueryReminders("event_id = ?", new[] { id.ToString() }).ToArray();
        }

        public void Insert(IMutableCalendarProviderEntity cpEntity)
        {
            // Only the changed columns are written, and the URI the provider returns is given back
            // to the entity. The change set is cleared afterwards so a later Update does not
            // resend it. If Insert throws, clearing is skipped and the changes stay pending.
            cpEntity.ApplyResult(_client.Insert(cpEntity.ContentUri.Value, cpEntity.GetChangedValues()));
            cpEntity.ClearChangedValues();
        }

        public void Update(IMutableCalendarProviderEntity cpEntity)
        {
            // Writes through the entity's id-specific URI with no extra selection. Only changed
            // columns are sent and then cleared; on an exception they remain pending.
            _client.Update(cpEntity.ContentUriWithId.Value, cpEntity.GetChangedValues(), null, null);
            cpEntity.ClearChangedValues();
        }

        public void DeleteNormal(CalendarProviderEventIdentifier id)
        {
            // Removes only the addressed event row. Exception rows that refer to it through
            // original_id are left in place, unlike DeleteAll.
            _client.Delete(CpEvent.ContentUriForEvent(id).Value, null, null);
        }

        public void DeleteAll(CalendarProviderEventIdentifier id)
        {
            _client.Delete(CpEvent.ContentUriForEvent(id).Value, null, null);
            // The second delete removes every exception row whose original_id is this event.
            _client.Delete(CpEvent.ContentUri.Value, "original_id = ?", new[] { id.ToString() });
        }
        
        public void DeleteSingle(CpEvent cpEvent, CpInstance cpInstance, CpEvent rootEvent)
        {
            if (rootEvent.RecurrenceRule == null)
            {
                throw new ArgumentException("指定された CpEvent が繰り返しではありません。", nameof(cpEvent));
            }

            // An occurrence that is not yet an exception gets a new cancelled exception row. An
            // occurrence that already is one has its own row marked cancelled.
            if (!cpEvent.IsException)
            {
                var cv = new ContentValues();
                if (cpEvent.AllDay)
                {
                    // The all-day path inserts directly into the events table. It copies the
                    // parent id, sync id, all-day flag and calendar from the series so the
                    // cancelled row is linked to its parent. The occurrence time is the instance's
                    // raw begin value.
                    cv.Put("originalInstanceTime", cpInstance.UnsafeGetRawValue<string>("begin")); //繰り返しの日付
                    cv.Put("original_id", cpEvent.Id.UnsafeGetValue());
                    cv.Put("original_sync_id", cpEvent.UnsafeGetRawValue<string>("_sync_id"));
                    cv.Put("originalAllDay", cpEvent.UnsafeGetRawValue<string>("allDay"));
                    cv.Put("calendar_id", cpEvent.UnsafeGetRawValue<string>("calendar_id"));
                    cv.Put("eventStatus", (int)EventsStatus.Canceled);
                    _client.Insert(CpEvent.ContentUri.Value, cv);
                }
                else
                {
                    // The exception URI already names the parent event, so only the occurrence
                    // time, sync id and cancelled status are supplied.
                    cv.Put("originalInstanceTime", cpInstance.UnsafeGetRawValue<string>("begin")); //繰り返しの日付
                    cv.Put("original_sync_id", cpEvent.UnsafeGetRawValue<string>("_sync_id"));
                    cv.Put("eventStatus", (int)EventsStatus.Canceled);
                    _client.Insert(CpEvent.ContentExceptionUri(cpEvent.Id).Value, cv);
                }
            }
            else
            {
                // The status assignment becomes part of the entity's changed values, which are the
                // only columns written here.
                cpEvent.Status = EventsStatus.Canceled;
                _client.Update(CpEvent.ContentUriForEvent(cpEvent.Id).Value, cpEvent.GetChangedValues(), null, null);
                cpEvent.ClearChangedValues();
            }
        }

        public void DeleteAfter(CpEvent cpEvent, CpInstance cpInstance, CpEvent rootEvent)
        {
            if (rootEvent.RecurrenceRule == null)
            {
                throw new ArgumentException("指定された CpEvent が繰り返しではありません。", nameof(rootEvent));
            }

            var recurrenceRule = CalendarProviderRecurrenceRule.TryCreate(rootEvent.RecurrenceRule.ToString())!;
            // COUNT is cleared so that only the UNTIL set next ends the series, since a rule may
            // not carry both.
            recurrenceRule.Count = null;
            // UNTIL を付加・変更
            // Android の場合は end_day に削除対象へ配置されている日付を含んでいるので1日前をセット
            // ※AllDayの場合は基本的にUTC？日付設定のみなので、時間変換が行われないようにする
            recurrenceRule.Until = (cpEvent.AllDay ? cpInstance.Begin.DateTime : cpInstance.Begin.LocalDateTime).Date.AddDays(-1);

            var cv = new ContentValues();
            // Only the rrule column is written. rootEvent's pending changes are cleared without
            // being sent.
            cv.Put("rrule", recurrenceRule.ToString());

            _client.Update(CpEvent.ContentUriForEvent(rootEvent.Id).Value, cv, null, null);
            rootEvent.ClearChangedValues();

            // Shortening the rule does not touch rows that have already split off from the series,
            // so those exceptions are cancelled separately.
            DeleteAfterExceptions(cpInstance, rootEvent);
        }

        public void DeleteAfterExceptions(CpInstance cpInstance, CpEvent rootEvent)
        {
            if (rootEvent.RecurrenceRule == null)
            {
                throw new ArgumentException("指定された CpEvent が繰り返しではありません。", nameof(rootEvent));
            }

            var cv = new ContentValues();
            cv.Put("eventStatus", (int)EventsStatus.Canceled);

            // Cancels each exception of the root whose dtstart is not earlier than the cut
            // occurrence's raw begin; exceptions before it are kept.
            _client.Update(CpEvent.ContentUri.Value, cv, "original_id = ? AND dtstart >= ?", new[]
            {
                rootEvent.Id.UnsafeGetValue().ToString(),
                cpInstance.UnsafeGetRawValue<string>("begin") //繰り返しの日付
            });
        }

        public void DeleteReminders(CalendarProviderEventIdentifier id)
        {
            // Deletes every reminder row linked to the event.
            _client.Delete(CpReminder.ContentUri.Value, "event_id = ?", new[] { id.ToString() });
        }

        /// <summary>
        /// Owns the provider client and keeps the resolver so a new client can be acquired. Only
        /// QueryCalendars tolerates a missing client; every other member goes through
        /// ClientReference and throws NullReferenceException when no client was acquired.
        /// </summary>
        private class SafeQueryContentProviderClient
        {
            private ContentProviderClient _realClient;

            private ContentProviderClient ClientReference => _realClient ?? throw new NullReferenceException("ContentProviderClient が null です");

            private readonly ContentResolver _resolver;

            public SafeQueryContentProviderClient(ContentResolver contentResolver)
            {
                _resolver = contentResolver;
                // With an unstable client, a crash of the provider process surfaces as
                // DeadObjectException instead of ending this process, and QueryEnumerable handles
                // that.
                _realClient = contentResolver.AcquireUnstableContentProviderClient("com.android.calendar");
                // ↑ AcquireContentProviderClient によって ContentResolver の TooManyProviderException を防ぐ
            }

            public IEnumerable<CpCalendar> QueryCalendars(string selection, string[] selectionArgs)
            {
                //Calendar機能が完全に不許可な場合は null になりうる
                if (_realClient == null)
                {
                    return Enumerable.Empty<CpCalendar>();
                }

                return QueryEnumerable(CpCalendar.ContentUri, CpCalendar.Projection, selection, selectionArgs, null)
                    .Select(x => new CpCalendar(x));
            }

            public IEnumerable<CpEvent> QueryEvents(string selection, string[] selectionArgs)
            {
                return QueryEnumerable(CpEvent.ContentUri, CpEvent.Projection, selection, selectionArgs, null)
                    .Select(x => new CpEvent(x, null));
            }

            public IEnumerable<CpEventInstanceBundle> QueryEventInstanceBundles(string selection, string[] selectionArgs, string sortOrder = null)
            {
                // Always uses the full window as the instance term; the selection narrows the rows
                // within it.
                DateTimeOffset minimumDate = (CalendarProviderBridge.FirstDate.AddDays(-1)).ToUserDateTime().ToDateTimeOffset();
                DateTimeOffset maximumDate = (CalendarProviderBridge.LastDate.AddDays(1)).ToUserDateTime().ToDateTimeOffset();

                return QueryEnumerable(CpEventInstanceBundle.ContentUriForTerm(minimumDate, maximumDate), CpEventInstanceBundle.Projection, selection, selectionArgs, sortOrder)
                    .Select(x => new CpEventInstanceBundle(x));
            }

            public IEnumerable<CpEventInstanceBundle> QueryEventInstanceBundles(DateTimeOffset begin, DateTimeOffset end, string selection, string[] selectionArgs)
            {
                DateTimeOffset minimumDate = (CalendarProviderBridge.FirstDate.AddDays(-1)).ToUserDateTime().ToDateTimeOffset();
                DateTimeOffset maximumDate = (CalendarProviderBridge.LastDate.AddDays(1)).ToUserDateTime().ToDateTimeOffset();

                // Returns nothing when the requested range lies wholly outside the window.
                // Otherwise the Later/Earlier chain keeps both ends of the term inside it.
                if (end < minimumDate || begin > maximumDate)
                {
                    return Enumerable.Empty<CpEventInstanceBundle>(); 
                }

                return QueryEnumerable(
                        CpEventInstanceBundle.ContentUriForTerm(minimumDate.Later(begin).Earlier(maximumDate), minimumDate.Later(end).Earlier(maximumDate)),
                        CpEventInstanceBundle.Projection, selection, selectionArgs, null)
                    .Select(x => new CpEventInstanceBundle(x));
            }

            public IEnumerable<CpReminder> QueryReminders(string selection, string[] selectionArgs)
            {
                return QueryEnumerable(CpReminder.ContentUri, CpReminder.Projection, selection, selectionArgs, null)
                    .Select(x => new CpReminder(x));
            }

            public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues initialValues)
            {
                // Mutations do not get a new client after DeadObjectException; only queries do.
                return ClientReference.Insert(url, initialValues);
            }

            public int Update(Android.Net.Uri url, ContentValues values, string selection, string[] selectionArgs)
            {
                return ClientReference.Update(url, values, selection, selectionArgs);
            }

            public int Delete(Android.Net.Uri url, string selection, string[] selectionArgs)
            {
                return ClientReference.Delete(url, selection, selectionArgs);
            }

            public void Close()
            {
                // The null check lets closing work when no client was acquired. The field still
                // holds the closed client afterwards.
                _realClient?.Close();
            }

            /// <exception cref="DeadObjectException">
            /// Android.OS.DeadObjectException: Transaction failed on small parcel; remote process probably died, but this should have been caught by IContentProvider
            /// </exception>
            private IEnumerable<ContentValues> QueryEnumerable(
                CalendarProviderUri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder, [CallerMemberName] string callerMemberName = "")
            {
                // Because this is an iterator, the query, the retry and the cursor close all
                // happen during enumeration, not when the method is called.
                ICursor cursor;
                try
                {
                    cursor = ClientReference.Query(uri.Value, projection, selection, selectionArgs, sortOrder, null);
                }
                catch (DeadObjectException)
                {
                    // Retries only once: the old client is closed and a new one is acquired from
                    // the stored resolver. A second failure, or a null new client, reaches the
                    // caller.
                    Logger.Info($"DeadObjectException が発生したため ContentProviderClient を再生成します。");
                    Close();
                    _realClient = _resolver.AcquireUnstableContentProviderClient("com.android.calendar");
                    cursor = ClientReference.Query(uri.Value, projection, selection, selectionArgs, sortOrder, null);
                }

                // A null cursor produces an empty sequence.
                if (cursor == null)
                {
                    yield break;
                }

                try
                {
                    while (cursor.MoveToNext())
                    {
                        // Each row is copied out before the cursor moves, because the cursor's
                        // contents change on MoveToNext.
                        yield return ToContentValues(cursor);
                    }
                }
                finally
                {
                    // Runs when iteration ends or when the enumerator is disposed early, for
                    // example by FirstOrDefault.
                    cursor.Close();
                }
            }

            /// <summary>
            /// Copies each named column using its stored type. Columns with no name are skipped,
            /// and a type outside the five handled adds nothing.
            /// </summary>
            private static ContentValues ToContentValues(ICursor cursor)
            {
                var retValue = new ContentValues();
                for (var i = 0; i < cursor.ColumnCount; i++)
                {
                    var name = cursor.GetColumnName(i);
                    if (name == null)
                    {
                        continue;
                    }

                    switch (cursor.GetType(i))
                    {
                        case FieldType.Null:
                            retValue.PutNull(name);
                            break;
                        case FieldType.Integer:
                            // Integers are read as long so epoch-millisecond values are not
                            // truncated.
                            retValue.Put(name, cursor.GetLong(i));
                            break;
                        case FieldType.Float:
                            retValue.Put(name, cursor.GetDouble(i));
                            break;
                        case FieldType.String:
                            retValue.Put(name, cursor.GetString(i));
                            break;
                        case FieldType.Blob:
                            retValue.Put(name, cursor.GetBlob(i));
                            break;
                    }
                }

                return retValue;
            }
        }

        public void Dispose()
        {
            try
            {
                // Close failures are logged as warnings and not rethrown out of Dispose.
                _client.Close();
            }
            catch (Exception ex)
            {
                Logger.Warn($"{nameof(ContentProviderClient)} を閉じる際に例外が発生しました。{ex}");
            }
        }
    }
}
