// Stands in for the app's API server: the Commerce area. Catalogues (plans, ad removal, stamp
// sets, themes, shops, banners) come from Data/commerce.json. There is no store here to verify a
// purchase with, so every plan and purchase answer is unpaid: no request can make anything paid.
// A free theme (one without a billing product) is given to whoever claims it; the first-run present
// shop is open until a theme of it is claimed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Commerce;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Shared.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GarvivikApi
{
    /// <summary>The shape of Data/commerce.json.</summary>
    public class CommerceCatalogue
    {
        public GetBillingPlatformsResponse BillingPlatforms { get; set; }
        public GetPlanCommoditiesResponse PlanCommodities { get; set; }
        public GetContinuousPlanCommodityResponse ContinuousPlanCommodity { get; set; }
        public GetAdRemovalCommoditiesResponse AdRemovalCommodities { get; set; }
        /// <summary>Stamp shops by StampShopType name.</summary>
        public Dictionary<string, GetStampSetCommoditiesResponse> StampShops { get; set; }
        /// <summary>Theme shops by ThemeShopType name.</summary>
        public Dictionary<string, GetThemeCommoditiesResponse> ThemeShops { get; set; }
        public GetStampSetCommodityDetailsResponse[] StampSetDetails { get; set; }
        public GetThemeCommodityDetailsResponse[] ThemeDetails { get; set; }
        public GetBuiltinStampSetDetailsResponse[] BuiltinStampSets { get; set; }
        public GetStampShopBannerResponse StampShopBanner { get; set; }
        public GetThemeShopBannerResponse ThemeShopBanner { get; set; }
        /// <summary>Path of the plan guidance page under the static assets endpoint.</summary>
        public string PlanGuidanceLocation { get; set; }
    }

    public static class CommerceApi
    {
        public static void Map(WebApplication app, Store store, ShippedData data)
        {
            CommerceCatalogue Catalogue() => data.Read<CommerceCatalogue>("commerce.json") ?? new CommerceCatalogue();
            ApiException NotFound() => new ApiException(404, "NotFound", "商品が見つかりません。");
            ApiException Unverified() => ApiServer.BadRequest("PurchaseNotVerified", "購入を確認できませんでした。");

            app.Post<GetBillingPlatformsRequest, GetBillingPlatformsResponse>(store, "Commerce/GetBillingPlatforms", call =>
                Catalogue().BillingPlatforms ?? new GetBillingPlatformsResponse { Platforms = Array.Empty<GetBillingPlatformsResponse.PlatformEntry>() });
            app.Post<GetPlanCommoditiesRequest, GetPlanCommoditiesResponse>(store, "Commerce/GetPlanCommodities", call =>
                Catalogue().PlanCommodities ?? new GetPlanCommoditiesResponse { Commodities = Array.Empty<GetPlanCommoditiesResponse.CommodityEntry>() });
            app.Post<GetContinuousPlanCommodityRequest, GetContinuousPlanCommodityResponse>(store, "Commerce/GetContinuousPlanCommodity", call =>
                Catalogue().ContinuousPlanCommodity ?? throw NotFound());
            app.Post<GetAdRemovalCommoditiesRequest, GetAdRemovalCommoditiesResponse>(store, "Commerce/GetAdRemovalCommodities", call =>
                Catalogue().AdRemovalCommodities ?? new GetAdRemovalCommoditiesResponse { Commodities = Array.Empty<GetAdRemovalCommoditiesResponse.CommodityEntry>() });
            app.Post<GetAvailableThemeShopsRequest, GetAvailableThemeShopsResponse>(store, "Commerce/GetAvailableThemeShops", call =>
            {
                var held = ThemeStatuses(store, call.RequireClient().UserId);
                var present = Catalogue().ThemeShops?.GetValueOrDefault(nameof(ThemeShopType.FirstRunPresent))?.Commodities;
                var claimed = present == null || present.Any(x => held.Any(y => y.ThemeCommodityId.Equals(x.ThemeCommodityId)));
                return new GetAvailableThemeShopsResponse { AvailableShops = claimed ? new[] { ThemeShopType.Default } : new[] { ThemeShopType.Default, ThemeShopType.FirstRunPresent } };
            });

            app.Post<GetStampSetCommoditiesRequest, GetStampSetCommoditiesResponse>(store, "Commerce/GetStampSetCommodities", call =>
                Catalogue().StampShops?.GetValueOrDefault(call.Request.Type.ToString()) ?? throw NotFound());
            app.Post<GetThemeCommoditiesRequest, GetThemeCommoditiesResponse>(store, "Commerce/GetThemeCommodities", call =>
                Catalogue().ThemeShops?.GetValueOrDefault(call.Request.Type.ToString()) ?? throw NotFound());

            app.Post<GetStampSetCommodityDetailsRequest, GetStampSetCommodityDetailsResponse>(store, "Commerce/GetStampSetCommodityDetails", call =>
                Unowned(Catalogue().StampSetDetails?.FirstOrDefault(x => x.StampSetCommodityId.Equals(call.Request.StampSetCommodityId)) ?? throw NotFound()));
            app.Post<GetStampSetCommodityDetailsBySKURequest, GetStampSetCommodityDetailsResponse>(store, "Commerce/GetStampSetCommodityDetailsBySKU", call =>
                Unowned(Catalogue().StampSetDetails?.FirstOrDefault(x => x.StampSetCommoditySKUId.Equals(call.Request.StampSetCommoditySKUId)) ?? throw NotFound()));
            app.Post<GetThemeCommodityDetailsRequest, GetThemeCommodityDetailsResponse>(store, "Commerce/GetThemeCommodityDetails", call =>
                Held(store, call.Client, Catalogue().ThemeDetails?.FirstOrDefault(x => x.ThemeCommodityId.Equals(call.Request.ThemeCommodityId)) ?? throw NotFound()));
            app.Post<GetThemeCommodityDetailsBySKURequest, GetThemeCommodityDetailsResponse>(store, "Commerce/GetThemeCommodityDetailsBySKU", call =>
                Held(store, call.Client, Catalogue().ThemeDetails?.FirstOrDefault(x => x.ThemeCommoditySKUId.Equals(call.Request.ThemeCommoditySKUId)) ?? throw NotFound()));
            app.Post<GetBuiltinStampSetDetailsRequest, GetBuiltinStampSetDetailsResponse>(store, "Commerce/GetBuiltinStampSetDetails", call =>
                Catalogue().BuiltinStampSets?.FirstOrDefault(x => x.StampSetId.Equals(call.Request.StampSetId)) ?? throw NotFound());

            app.Post<GetStampShopBannerRequest, GetStampShopBannerResponse>(store, "Commerce/GetStampShopBanner", call =>
                Catalogue().StampShopBanner ?? new GetStampShopBannerResponse());
            app.Post<GetThemeShopBannerRequest, GetThemeShopBannerResponse>(store, "Commerce/GetThemeShopBanner", call =>
                Catalogue().ThemeShopBanner ?? new GetThemeShopBannerResponse());

            // What the user holds: the built-in stamp sets, which come with the app, and the free themes claimed.
            app.Post<GetCurrentPlansRequest, GetCurrentPlansResponse>(store, "Commerce/GetCurrentPlans", call =>
            {
                call.RequireClient();
                return new GetCurrentPlansResponse { PlanStatuses = Array.Empty<PlanStatusResponse>() };
            });
            app.Post<GetStampSetStatusesRequest, GetStampSetStatusesResponse>(store, "Commerce/GetStampSetStatuses", call =>
            {
                var user = call.RequireUser();
                return new GetStampSetStatusesResponse
                {
                    Statuses = Array.Empty<StampSetStatusResponse>(),
                    BuiltinStampSetStatuses = (Catalogue().BuiltinStampSets ?? Array.Empty<GetBuiltinStampSetDetailsResponse>())
                        .Select(x => new BuiltinStampSetStatusResponse
                        {
                            StampSetId = x.StampSetId, Name = x.Name, ActivatedAt = UserApi.JstServer(user.CreatedAt), Status = StampSetStatus.Activated,
                        }).ToArray(),
                };
            });
            app.Post<GetThemeStatusesRequest, GetThemeStatusesResponse>(store, "Commerce/GetThemeStatuses", call =>
                new GetThemeStatusesResponse { Statuses = ThemeStatuses(store, call.RequireClient().UserId) });

            var guidance = Catalogue().PlanGuidanceLocation ?? "PlanGuidance/index.html";
            app.Post<GoogleGetPlanGuidancePageRequest, GetPlanGuidancePageResponse>(store, "Commerce/Google/GetPlanGuidancePage", call =>
                new GetPlanGuidancePageResponse { Location = guidance, TrackingCategory = "default" });
            // The guidance page under the static assets endpoint: each plan of the master data with its
            // commodities as the purchase links the app's web view takes (garvivik-purchase-plan://<commodity id>).
            app.MapGet("/Static/" + guidance, () =>
            {
                var commodities = Catalogue().PlanCommodities?.Commodities ?? Array.Empty<GetPlanCommoditiesResponse.CommodityEntry>();
                var plans = (data.Read<MasterDataResponse>("master-data.json")?.Plans ?? Array.Empty<PlanMasterResponse>()).Select(plan =>
                    $"<h2>{WebUtility.HtmlEncode(plan.Name)}</h2><ul>" + string.Concat(commodities.Where(x => x.PlanId.Equals(plan.PlanId)).Select(x =>
                        $"<li><a href=\"garvivik-purchase-plan://{PlanCommodityId.UnsafeGetValue(x.PlanCommodityId)}\">{WebUtility.HtmlEncode(x.Price)} / {x.Duration.ToDisplayName()}</a></li>")) + "</ul>");
                return Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>プランのご案内</title></head><body><h1>プランのご案内</h1>" +
                    string.Concat(plans) + "</body></html>", "text/html; charset=utf-8");
            });

            app.Post<GooglePlanCommodityPurchasedRequest, GooglePlanCommodityPurchasedResponse>(store, "Commerce/Google/PlanCommodityPurchased", call =>
            {
                store.Record("UnverifiedPurchase", call.RequireClient().UserId, "Plan " + call.Request.PlanCommodityId);
                throw Unverified();
            });
            app.Post<GoogleAdRemovalCommodityPurchasedRequest, GoogleAdRemovalCommodityPurchasedResponse>(store, "Commerce/Google/AdRemovalCommodityPurchased", call =>
            {
                store.Record("UnverifiedPurchase", call.RequireClient().UserId, "AdRemoval " + call.Request.AdRemovalCommodityId);
                throw Unverified();
            });
            app.Post<GoogleStampSetCommodityPurchasedRequest, GoogleStampSetCommodityPurchasedResponse>(store, "Commerce/Google/StampSetCommodityPurchased", call =>
            {
                store.Record("UnverifiedPurchase", call.RequireClient().UserId, "StampSet " + call.Request.StampSetCommoditySKUId);
                throw Unverified();
            });
            app.Post<GoogleThemeCommodityPurchasedRequest, GoogleThemeCommodityPurchasedResponse>(store, "Commerce/Google/ThemeCommodityPurchased", call =>
            {
                var client = call.RequireClient();
                var theme = Catalogue().ThemeDetails?.FirstOrDefault(x => x.ThemeCommoditySKUId.Equals(call.Request.ThemeCommoditySKUId)) ?? throw NotFound();
                if (theme.BillingProductId != null)
                {
                    store.Record("UnverifiedPurchase", client.UserId, "Theme " + call.Request.ThemeCommoditySKUId);
                    throw Unverified();
                }
                var status = new ThemeStatusResponse
                {
                    ThemeId = theme.ThemeId, Reason = ThemeAssignmentReason.ThemeCommodityActivated, ThemeCommodityId = theme.ThemeCommodityId,
                    ThemeCommoditySKUId = theme.ThemeCommoditySKUId, ActivatedAt = UserApi.JstServer(DateTimeOffset.UtcNow), Name = theme.Name, Status = ThemeStatus.Activated,
                };
                store.PutObject(client.UserId, client.UserClientId, nameof(SyncResponse.UserThemeStatuses), client.UserId + "/" + SyncApi.IdText(theme.ThemeId), Serializer.Serialize(status));
                return new GoogleThemeCommodityPurchasedResponse { ThemeStatuses = ThemeStatuses(store, client.UserId) };
            });
            app.Post<AppleChangePlanRequest, AppleChangePlanResponse>(store, "Commerce/Apple/ChangePlan", call =>
            {
                call.RequireClient();
                throw Unverified();
            });
            // Nothing was ever bought here, so there is nothing to restore.
            app.Post<GoogleRestorePurchasesRequest, GoogleRestorePurchasesResponse>(store, "Commerce/Google/RestorePurchases", call =>
            {
                call.RequireClient();
                return new GoogleRestorePurchasesResponse
                {
                    PlanStatuses = Array.Empty<PlanStatusResponse>(),
                    StampSetStatuses = Array.Empty<StampSetStatusResponse>(),
                    ThemeStatuses = Array.Empty<ThemeStatusResponse>(),
                };
            });
        }

        /// <summary>Nobody holds a shop stamp set (none can be bought here), so anyone can activate it (buy it from billing).</summary>
        private static GetStampSetCommodityDetailsResponse Unowned(GetStampSetCommodityDetailsResponse x)
        {
            x.Status = StampSetStatus.CanActivate;
            return x;
        }

        /// <summary>The themes a user holds, kept in the store under the sync reply's name for them.</summary>
        public static ThemeStatusResponse[] ThemeStatuses(Store store, long userId)
            => store.Statuses<ThemeStatusResponse>(userId, nameof(SyncResponse.UserThemeStatuses));

        /// <summary>A theme is activated for the user who holds it; anyone else can activate it (claim it, or buy it from billing).</summary>
        private static GetThemeCommodityDetailsResponse Held(Store store, ClientRecord client, GetThemeCommodityDetailsResponse x)
        {
            x.Status = client != null && ThemeStatuses(store, client.UserId).Any(y => y.ThemeId.Equals(x.ThemeId)) ? ThemeStatus.Activated : ThemeStatus.CanActivate;
            return x;
        }
    }
}
