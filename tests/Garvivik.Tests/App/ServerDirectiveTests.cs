/*
 * Follows a password change from one device to another. Device A registers, and device B logs in
 * with the same credentials. A then changes the password, and B's next PleaseDirection request
 * must produce exactly one directive, of the check-password kind. The directive is captured
 * through the static ServerDirectiveReceived stream. PasswordConfirmation then checks two
 * candidates for B: it refuses the old password with a fixed message and accepts the new one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Logics.Procedures.User;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class ServerDirectiveTests : IClassFixture<PlannerApp>
    {
        private readonly PlannerApp _deviceA;

        public ServerDirectiveTests(PlannerApp deviceA) => _deviceA = deviceA;

        /// <summary>
        /// The password is changed on device A; device B's next request brings the check-password directive (which the
        /// platform answers with the password prompt), where the old password is refused and the new one passes.
        /// </summary>
        [Fact]
        public async Task After_a_password_change_on_one_device_the_other_is_asked_for_the_new_password()
        {
            _deviceA.Use();
            await new GarvivikApiClient(_deviceA.UserContext).UserAuthentication.RegisterAccountInfoAsync(
                new RegisterAccountInfoRequest { EmailAddress = "prompt@example.com", Password = new Password("secret1") });
            var deviceB = _deviceA.NewDevice();
            deviceB.Use();
            Assert.True((await deviceB.CreateUserCreation().LoginAsync("prompt@example.com", new Password("secret1"))).IsSucceeded);

            _deviceA.Use();
            // The old password comes first, then the new password twice.
            var changed = await new AccountModification().ChangePasswordAsync("secret1", "secret2", "secret2");
            Assert.True(changed.IsSucceeded, changed.Message);

            deviceB.Use();
            var directives = new List<ServerDirective>();
            // The subscription is disposed as soon as the single request finishes. Only directives
            // raised during that call are therefore collected.
            using (GarvivikApiClient.ServerDirectiveReceived.Subscribe(directives.Add))
                await new GarvivikApiClient(deviceB.UserContext).Application.PleaseDirectionAsync(new PleaseDirectionRequest());
            Assert.IsType<CheckPasswordServerDirective>(Assert.Single(directives));

            // The old password no longer passes, and the refusal carries the message asserted
            // below.
            var refused = await new PasswordConfirmation().CheckAsync(new Password("secret1"));
            Assert.False(refused.IsSucceeded);
            Assert.Equal("パスワードが違います。", refused.Message);
            Assert.True((await new PasswordConfirmation().CheckAsync(new Password("secret2"))).IsSucceeded);
        }
    }
}
