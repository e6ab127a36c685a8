using System.Linq;
using System.Reactive;
using Garvivik.Client;
using Garvivik.Client.Logics.Domains.ToDo;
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

            list.SetStatus(item, true);

            var reloaded = new ProjectTaskList(inbox);
            reloaded.Initialize();
            var listed = Assert.Single(reloaded.Items[Unit.Default]);
            Assert.Equal("Buy milk", listed.Title);
            Assert.True(listed.IsFinished);
        }
    }
}
