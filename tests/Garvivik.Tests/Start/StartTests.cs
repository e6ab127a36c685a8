/*
 * Runs the host app with one click and a screen dump, then reads the transcript in order.
 * IntroductionActivity must be the last activity shown before the click and MainTabActivity the
 * first after it. The final screen must show the four main tabs, unless onboarding stands on top.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Tests.App;
using Xunit;

namespace Garvivik.Tests.Start
{
    /// <summary>The app's start as the README gives it (PlannerApp.RunHostAsync).</summary>
    [Collection(CurrentApplication.Name)]
    public class StartTests
    {
        [Fact]
        public async Task First_start_shows_the_introduction_and_a_new_user_opens_the_main_tabs()
        {
            var (o, exitCode) = await PlannerApp.RunHostAsync("click begin_new_button", "screen");
            Assert.True(exitCode == 0, $"exit code {exitCode}:\n{o}");

            // Searches from the given offset and fails with the whole transcript when the text is
            // missing, so each lookup also checks ordering.
            int At(string text, int from = 0)
            {
                var i = o.IndexOf(text, from, StringComparison.Ordinal);
                Assert.True(i >= 0, $"no \"{text}\" after {from} in:\n{o}");
                return i;
            }
            var click = At("> click begin_new_button");
            // The last transition before the click must be the one to IntroductionActivity.
            Assert.Equal(At("-> IntroductionActivity"), o.LastIndexOf("-> ", click, StringComparison.Ordinal));
            var main = At("-> ", click);
            // The first transition after the click must be the one to MainTabActivity.
            Assert.Equal(main, At("-> MainTabActivity", click));
            // On a first start the app's onboarding may already stand over the main tabs.
            var top = At("== ", At("> screen", main));
            // 21 is the length of "== OnboardingActivity", so this matches exactly that header at
            // the offset found.
            if (string.CompareOrdinal(o, top, "== OnboardingActivity", 0, 21) == 0) return;
            var tabBar = At("#tab_bar", At("== MainTabActivity", top));
            // Each tab name is searched for after the tab bar marker, within the main tabs' dump.
            foreach (var tab in new[] { "\"Calendar\"", "\"To-do\"", "\"Diary & notes\"", "\"More\"" }) At(tab, tabBar);
        }
    }
}
