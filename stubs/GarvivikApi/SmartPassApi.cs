// Stands in for the app's API server: the SmartPass area. SmartPass is a carrier's sign-in service
// that can't be had here, so every user is one without a SmartPass link: the status is "not a
// member", there is no benefit to disable, and the login page ends in the app's not-member link.
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses;
using Microsoft.AspNetCore.Builder;

namespace GarvivikApi
{
    public static class SmartPassApi
    {
        public static void Map(WebApplication app, Store store)
        {
            app.Post<GetSmartPassCurrentStatusRequest, GetSmartPassCurrentStatusResponse>(store, "SmartPass/GetCurrentStatus", call =>
            {
                call.RequireClient();
                return new GetSmartPassCurrentStatusResponse { CurrentStatus = SmartPassCurrentStatus.NotMember };
            });

            // The client opens this path under its API endpoint (Data/Static/SmartPass/login.html).
            app.Post<GetSmartPassLoginUrlRequest, GetSmartPassLoginUrlResponse>(store, "SmartPass/GetSmartPassLoginUrl", call =>
            {
                call.RequireClient();
                return new GetSmartPassLoginUrlResponse { Url = "Static/SmartPass/login.html" };
            });

            app.Post<DisableMemberBenefitRequest, DisableMemberBenefitResponse>(store, "SmartPass/DisableMemberBenefit", call =>
            {
                call.RequireClient();
                return new DisableMemberBenefitResponse();
            });
        }
    }
}
