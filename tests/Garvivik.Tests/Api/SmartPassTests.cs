using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Tests.App;
using Xunit;

namespace Garvivik.Tests.Api
{
    /// <summary>The client's SmartPass calls against the API server stand-in, for the fixture's user, who has no SmartPass link.</summary>
    [Collection(CurrentApplication.Name)]
    public class SmartPassTests : IClassFixture<PlannerApp>
    {
        private readonly PlannerApp _app;

        public SmartPassTests(PlannerApp app) => _app = app;

        [Fact]
        public async Task A_user_without_a_link_is_no_member_and_the_login_page_ends_in_the_not_member_action()
        {
            _app.Use();
            var smartPass = new GarvivikApiClient(_app.UserContext).SmartPass;
            Assert.Equal(SmartPassCurrentStatus.NotMember, (await smartPass.GetCurrentStatusAsync(new GetSmartPassCurrentStatusRequest())).CurrentStatus);

            // The app opens the login URL under its API endpoint; the page's link is the web contents action it takes.
            var login = await smartPass.GetSmartPassLoginUrlAsync(new GetSmartPassLoginUrlRequest());
            var page = await new HttpClient().GetStringAsync(GarvivikApplication.Current.ApiEndpoint + login.Url);
            var link = Regex.Match(page, "href=\"(garvivik-inner://[^\"]+)\"").Groups[1].Value;
            Assert.IsType<WebContentsAction.SmartPassNotMember>(WebContentsAction.FromUri(new Uri(link)));
        }
    }
}
