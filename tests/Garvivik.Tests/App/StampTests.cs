/*
 * Places two standalone stamps on consecutive days and checks the stamp on the first day and the
 * recently used history. One stamp comes from a set the user holds, the other from a master set
 * the user lacks. The stamp-set status is fetched and both caches are refreshed first, so the
 * owned sets are current before a stamp is taken from them.
 */
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class StampTests : IClassFixture<PlannerApp>
    {
        [Fact]
        public async Task Stamp_placed_on_a_day_shows_on_that_day_and_joins_the_history_unless_its_set_is_not_the_users()
        {
            // As the app's start-up does: the user's stamp sets from the server (the built-in ones are activated).
            var user = GarvivikApplication.Current.UserContext;
            Assert.True(await user.StampSetStatus.FetchAsync());
            user.StampSetStatus.Refresh();
            user.StampSets.Refresh();
            // The first stamp of the first owned set is the one placed on the day. The owned set
            // ids are collected next, so that a master set outside them can be found.
            var owned = user.StampSets.GetStampSets().First().Stamps.Values.First();
            var ownedSets = user.StampSets.GetStampSets().Select(x => x.Id).ToHashSet();
            // Takes the first master set whose id is not among the user's sets. First throws if
            // the user holds every master set.
            var notOwned = GarvivikApplication.Current.Repositories.Master.StampSetContentsByStampSetId.Value
                .First(x => !ownedSets.Contains(x.Key)).Value.First();
            var calendar = GarvivikApplication.Current.Calendar;
            var day = new UserDate(2026, 12, 24);

            var placed = calendar.StampSetSelection.CreateAndAddStandalone(owned, day, new StampPosition(0.5f, 0.5f));
            // Placed on the following day, so the single-day lookup below cannot pick it up.
            calendar.StampSetSelection.CreateAndAddStandalone(new GarvivikStamp(notOwned), day.AddDays(1), new StampPosition(0.1f, 0.9f));

            Assert.Equal(day, placed.OriginDate);
            // The cache is bypassed so the lookup reads the stored stamps. The range covers only
            // the one day.
            var onTheDay = Assert.Single(StandaloneStamp.GetMany(day, day, calendar.Objects, useCache: false));
            Assert.Equal(owned.Id, onTheDay.StampId);
            // The history keeps only stamps of the user's available sets.
            Assert.Equal(new[] { owned.Id }, calendar.StampSetSelection.GetRecentlyUsedStamps().Select(x => x.Id));
        }
    }
}
