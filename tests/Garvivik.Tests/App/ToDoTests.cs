/*
 * Creates an inbox task, finishes it, and reads it back from a newly initialized list. It then
 * checks how long a finished task stays visible, using fixed times in the JST offset against a
 * finish at 10:00.
 */
using System;
using System.Linq;
using System.Reactive;
using Garvivik.Client;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class ToDoTests : IClassFixture<PlannerApp>
    {
        [Fact]
        public void Task_created_in_the_inbox_is_listed_and_completing_it_marks_it_finished()
        {
            var inbox = GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxProjectId;
            var list = new ProjectTaskList(inbox);
            list.Initialize();
            var item = list.CreateTask("Buy milk", false);
            Assert.NotNull(item);

            // The task is finished through the list. A second list built afterwards shows the
            // status was stored and not only held by the first list.
            list.SetStatus(item, true);

            var reloaded = new ProjectTaskList(inbox);
            reloaded.Initialize();
            var listed = Assert.Single(reloaded.Items[Unit.Default]);
            Assert.Equal("Buy milk", listed.Title);
            Assert.True(listed.IsFinished);
        }

        [Fact]
        public void Finished_task_stays_listed_until_midnight_after_the_day_after_it_was_finished()
        {
            // Times are built in the JST offset so that the midnight boundary of the rule lines up
            // with the day numbers used here.
            static JstClientDateTime At(int day, int hour, int minute) => new JstClientDateTime(new DateTimeOffset(2026, 12, day, hour, minute, 0, DateTimeUtil.JstOffset));
            var finishedAt = At(5, 10, 0);
            // A task finished at 10:00 on day 5 is visible into day 6, still visible at exactly
            // 00:00 on day 7, and hidden one minute later.
            Assert.True(TaskHelper.IsVisibleFinishedTask(At(6, 0, 1), finishedAt));
            Assert.True(TaskHelper.IsVisibleFinishedTask(At(7, 0, 0), finishedAt));
            Assert.False(TaskHelper.IsVisibleFinishedTask(At(7, 0, 1), finishedAt));
        }
    }
}
