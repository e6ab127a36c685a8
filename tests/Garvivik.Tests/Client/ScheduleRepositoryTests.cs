using System;
using System.IO;
using System.Linq;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Mio;
using Xunit;

namespace Garvivik.Tests.Client
{
    /// <summary>
    /// Schedules written through a repository from the app's repository factory are read back
    /// through the repository's own reads, from a later repository on the same database file, and
    /// a deletion hides them from those reads.
    /// </summary>
    public class ScheduleRepositoryTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), $"garvivik-repo-{Guid.NewGuid():N}");
        private readonly DefaultDbRepositoryFactory _factory;

        public ScheduleRepositoryTests()
        {
            // As the app does at start, so client ids can be made and read through ObjectId.
            ClientObjectId.Initialize();
            DirectoryPath Dir(string name) => new DirectoryPath(Path.Combine(_root, name));
            var directories = new GarvivikDirectories(Dir("outbox"), Dir("db"), Dir("prefs"), Dir("logs"), Dir("cache"), Dir("pcache"), Dir("temp"));
            directories.EnsureCreated();
            _factory = new DefaultDbRepositoryFactory(new DefaultDbRepositorySettings(directories), null);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, recursive: true);
        }

        private ICalendarScheduleRepository Open() =>
            (ICalendarScheduleRepository)_factory.CreateDbRepository(typeof(ICalendarScheduleRepository));

        private static readonly JstClientDateTime Now =
            new JstClientDateTime(new DateTimeOffset(2026, 12, 1, 9, 0, 0, TimeSpan.FromHours(9)));

        private ClientScheduleId InsertDinner()
        {
            using var repository = Open();
            repository.EnableTransaction();
            var id = repository.Insert(new ScheduleData
            {
                CalendarId = new ClientCalendarId(7),
                CreatorUserId = new UserId(3),
                Title = "Dinner",
                StartsAt = new UserDateTime(2026, 12, 24, 18, 30),
                EndsAt = new UserDateTime(2026, 12, 25, 1, 0),
                ClientCreatedAt = Now,
                ClientUpdatedAt = Now,
            });
            repository.CompleteTransaction();
            return id;
        }

        [Fact]
        public void Inserted_schedule_is_read_back_after_reopening_the_database()
        {
            var id = InsertDinner();
            Assert.NotEqual(default, id);

            // A new repository opens the database file again, so this reads what was persisted.
            using var repository = Open();
            var data = repository.GetScheduleOrNull(id);
            Assert.NotNull(data);
            Assert.Equal("Dinner", data.Title);
            Assert.Equal(new UserDateTime(2026, 12, 24, 18, 30), data.StartsAt);
            Assert.Equal(new ClientCalendarId(7), data.CalendarId);

            // The range read keeps a schedule that overlaps the last day of the range.
            Assert.Equal(new[] { id }, repository.GetSchedules(new UserDate(2026, 12, 20), new UserDate(2026, 12, 24)).Select(x => x.ScheduleId));
            Assert.Empty(repository.GetSchedules(new UserDate(2026, 12, 26), new UserDate(2026, 12, 31)));
        }

        [Fact]
        public void Deleted_schedule_is_hidden_from_reads()
        {
            var id = InsertDinner();
            using (var repository = Open())
            {
                repository.EnableTransaction();
                repository.Delete(id, Now);
                repository.CompleteTransaction();
            }

            using var reader = Open();
            Assert.Null(reader.GetScheduleOrNull(id));
            Assert.Empty(reader.GetSchedules(new UserDate(2026, 12, 20), new UserDate(2026, 12, 31)));
        }
    }
}
