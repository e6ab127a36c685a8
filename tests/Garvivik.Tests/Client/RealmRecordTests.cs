/*
 * Writes V1 Realm records to a throwaway database file and reads them back through ToData,
 * checking that ids, dates, flags and unset optional fields survive. Each test instance gets its
 * own file path. Store writes one record in a committed transaction, and Load fetches it by
 * primary key from a fresh instance. Dispose removes the file when the test ends.
 */
using System;
using System.IO;
using Garvivik.Client;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Realms;
using Xunit;

namespace Garvivik.Tests.Client
{
    /// <summary>
    /// A schedule and a task stored the way the repositories store them (RealmConvert into the V1
    /// records) come back unchanged through the records' ToData conversions.
    /// </summary>
    public class RealmRecordTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives every test its own database file, because xUnit runs each
        /// test on its own instance, so records from one test never show up in another.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), $"garvivik-client-{Guid.NewGuid():N}.realm");

        public void Dispose()
        {
            if (File.Exists(_path)) File.Delete(_path);
        }

        private void Store(RealmObject record)
        {
            // The instance and the transaction are disposed when Store returns. Commit must run
            // before that, or the write is rolled back and Load finds nothing.
            using var realm = Realm.GetInstance(new RealmConfiguration(_path));
            using var transaction = realm.BeginWrite();
            realm.Add(record);
            transaction.Commit();
        }

        private T Load<T>(long id) where T : RealmObject
        {
            // This instance is left open because the returned record is a live object bound to it,
            // and ToData reads its fields afterwards.
            var realm = Realm.GetInstance(new RealmConfiguration(_path));
            return realm.Find<T>(id);
        }

        [Fact]
        public void Schedule_round_trips_dates_flags_and_optional_fields()
        {
            var startsAt = new UserDateTime(2026, 12, 24, 18, 30);
            var endsAt = new UserDateTime(2026, 12, 25, 1, 0);
            var createdAt = new JstClientDateTime(new DateTimeOffset(2026, 12, 1, 9, 0, 0, TimeSpan.FromHours(9)));
            // Dates go in as the DateTimeOffset values the conversion helpers produce, and
            // SynchronizationState is stored as its int value. Color and ClientDeletedAt are left
            // unset to check that they come back null.
            Store(new ScheduleRealmObjectV1
            {
                ScheduleId = 42,
                CalendarId = 7,
                CreatorUserId = 3,
                Title = "Dinner",
                StartsAt = startsAt.UserDateTimeToDateTimeOffset(),
                EndsAt = endsAt.UserDateTimeToDateTimeOffset(),
                IsAllDay = false,
                AttachmentFileSetId = 99,
                ClientCreatedAt = createdAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = createdAt.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            });

            var data = Load<ScheduleRealmObjectV1>(42).ToData();

            Assert.Equal(new ClientScheduleId(42), data.ScheduleId);
            Assert.Equal(new ClientCalendarId(7), data.CalendarId);
            Assert.Equal("Dinner", data.Title);
            Assert.Equal(startsAt, data.StartsAt);
            Assert.Equal(endsAt, data.EndsAt);
            Assert.False(data.IsAllDay);
            Assert.Null(data.Color);
            Assert.Equal(new ClientAttachmentFileSetId(99), data.AttachmentFileSetId);
            Assert.Equal(createdAt, data.ClientCreatedAt);
            Assert.Null(data.ClientDeletedAt);
        }

        [Fact]
        public void Task_without_dates_keeps_its_hierarchy_and_deletion()
        {
            var deletedAt = new JstClientDateTime(new DateTimeOffset(2026, 12, 2, 8, 0, 0, TimeSpan.FromHours(9)));
            // No StartsAt or EndsAt is set, so the record holds no dates and ToData must give null
            // for both rather than a default date.
            Store(new TaskRealmObjectV1
            {
                TaskId = 11,
                ProjectId = 5,
                CreatorUserId = 3,
                Title = "Buy milk",
                HierarchicalLevel = 1,
                ParentTaskId = 10,
                RootTaskId = 10,
                ClientDeletedAt = deletedAt.JstClientDateTimeToDateTimeOffset(),
            });

            var data = Load<TaskRealmObjectV1>(11).ToData();

            Assert.Equal(new ClientTaskId(11), data.TaskId);
            Assert.Null(data.StartsAt);
            Assert.Null(data.EndsAt);
            Assert.Equal(1, data.HierarchicalLevel);
            Assert.Equal(new ClientTaskId(10), data.ParentTaskId);
            Assert.Equal(new ClientTaskId(10), data.RootTaskId);
            Assert.Equal(deletedAt, data.ClientDeletedAt);
        }
    }
}
