using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Tests.App;
using Xunit;

namespace Garvivik.Tests.Start
{
    /// <summary>
    /// The app's start as the README gives it: the host runner over a fresh data folder, pointed at the API server
    /// stand-in, fed commands on standard input. The runner is its own process, as it is when used: the app's API
    /// endpoint is read once per process, and the main looper and crash handling are process-wide.
    /// </summary>
    [Collection(CurrentApplication.Name)]
    public class StartTests
    {
        [Fact]
        public async Task First_start_shows_the_introduction_and_a_new_user_opens_the_main_tabs()
        {
            var (server, endpoint) = await PlannerApp.StartServerAsync();
            await using var _ = server;
            var data = Directory.CreateTempSubdirectory("garvivik-start-").FullName;
            string o;
            try
            {
                var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
                    { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"), "--data", data }) start.ArgumentList.Add(arg);
                start.Environment["GARVIVIK_API_ENDPOINT"] = endpoint;
                start.Environment["GARVIVIK_STATIC_ASSETS_ENDPOINT"] = endpoint + "Static/";
                using var host = Process.Start(start);
                var output = host.StandardOutput.ReadToEndAsync();
                var errors = host.StandardError.ReadToEndAsync();
                await host.StandardInput.WriteAsync("click begin_new_button\nscreen\nquit\n");
                host.StandardInput.Close();
                using (var timeout = new CancellationTokenSource(TimeSpan.FromMinutes(2)))
                    try { await host.WaitForExitAsync(timeout.Token); }
                    catch (OperationCanceledException) { host.Kill(entireProcessTree: true); host.WaitForExit(); }
                o = await output + await errors;
                Assert.True(host.ExitCode == 0, $"exit code {host.ExitCode}:\n{o}");
            }
            finally { Directory.Delete(data, recursive: true); }

            int At(string text, int from = 0)
            {
                var i = o.IndexOf(text, from, StringComparison.Ordinal);
                Assert.True(i >= 0, $"no \"{text}\" after {from} in:\n{o}");
                return i;
            }
            var click = At("> click begin_new_button");
            Assert.Equal(At("-> IntroductionActivity"), o.LastIndexOf("-> ", click, StringComparison.Ordinal));
            var main = At("-> ", click);
            Assert.Equal(main, At("-> MainTabActivity", click));
            // On a first start the app's onboarding may already stand over the main tabs.
            var top = At("== ", At("> screen", main));
            if (string.CompareOrdinal(o, top, "== OnboardingActivity", 0, 21) == 0) return;
            var tabBar = At("#tab_bar", At("== MainTabActivity", top));
            foreach (var tab in new[] { "\"Calendar\"", "\"To-do\"", "\"Diary & notes\"", "\"More\"" }) At(tab, tabBar);
        }
    }
}
