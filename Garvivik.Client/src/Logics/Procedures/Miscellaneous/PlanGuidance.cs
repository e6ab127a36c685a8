/*
 * Gathers what a plan guidance page needs from the commerce API and returns it as one bundle, or
 * as a failure message. The requests for plan commodities, current plans and billing platforms are
 * started together and awaited as a group. Their results then go to the commerce service, which
 * returns the page location and tracking category. The responses are turned into read-only info
 * objects: commodities flagged by whether a current plan uses them, billing platforms with display
 * names, and plan statuses with their expiry. Any exception along the way is logged and reported
 * as one communication failure.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Responses.Commerce;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class PlanGuidance
    {
        /// <summary>
        /// Returns Success with the bundle only when every request finishes and the page location
        /// is non-empty; otherwise it returns Failure with a user-facing communication message.
        /// </summary>
        public async Task<OperationResult<PlanGuidanceBundle>> FetchCommoditiesAsync()
        {
            try
            {
                GarvivikApiClient.ICommerce commerce;
                GetPlanGuidancePageResponse pageResponse;
                PlanGuidance.CommodityInfo[] commodities;
                PlanGuidance.BillingPlatformInfo[] billingPlatforms;
                PlanGuidance.PlanStatusInfo[] planStatuses;

                // NOTE: ユーザー認証を行わなくても実行出来てしまう危険なクライアントを構築している．
                //   必ずユーザー認証を行うものであることを間違いなく担保する方法を検討すること．
                var client = new GarvivikApiClient(
                    GarvivikApplication.Current.UserContext, profilerSession: null);
                commerce = client.Commerce;
                
                // All three requests are created before any await, so they are in flight at the
                // same time. WhenAll waits for every one, and if any faults, the exception
                // surfaces at the await and is handled by the catch.
                var getCommodities = commerce
                    .GetPlanCommoditiesAsync(new GetPlanCommoditiesRequest());
                var getCurrentPlans = commerce
                    .GetCurrentPlansAsync(new GetCurrentPlansRequest());
                var getBillingPlatforms = commerce
                    .GetBillingPlatformsAsync(new GetBillingPlatformsRequest());
                await Task
                    .WhenAll(getCommodities, getCurrentPlans, getBillingPlatforms);

                // The page lookup needs all three results, so it runs only after WhenAll; reading
                // Result here does not block because each task has already completed.
                pageResponse = await GarvivikApplication.Current.CommerceService
                    .GetPlanGuidancePageAsync(
                        client,
                        getCommodities.Result,
                        getCurrentPlans.Result,
                        getBillingPlatforms.Result);
                // A null or empty location is treated as an error; the thrown ArgumentException is
                // caught below like any other exception, so the caller sees the same communication
                // failure message.
                if (string.IsNullOrEmpty(pageResponse.Location))
                    throw new ArgumentException(
                        "プランページの場所が特定できなかった", "planPage");

                // Collects the commodity ids of current plans, skipping statuses without one. For
                // example, statuses with commodity ids c1 and null give the set {c1}, so commodity
                // c1 is marked activated and c2 is not.
                var activatedPlans = getCurrentPlans.Result.PlanStatuses
                    .Where(x => x.PlanCommodityId != null)
                    .Select(x => x.PlanCommodityId!.Value)
                    .ToImmutableHashSet();
                
                commodities = getCommodities.Result.Commodities
                    .Select(x => new CommodityInfo(
                        x.PlanCommodityId,
                        x.PlanId,
                        x.BillingProductId,
                        x.BillingPlatformId,
                        x.Price,
                        activatedPlans.Contains(x.PlanCommodityId),
                        x.IsObsolete))
                    .ToArray();

                billingPlatforms = getBillingPlatforms.Result.Platforms
                    .Select(x => new BillingPlatformInfo(
                        x.BillingPlatformId, x.Name))
                    .ToArray();

                // Plan statuses are copied as they are, including those without a commodity id,
                // which the activation set above leaves out.
                planStatuses = getCurrentPlans.Result.PlanStatuses
                    .Select(x => new PlanStatusInfo(
                        x.PlanId,
                        x.PlanCommodityId,
                        x.Reason,
                        x.ValidUntil))
                    .ToArray();

                // Location and tracking category come from the page response; the three arrays
                // come from the API responses.
                var bundle = new PlanGuidanceBundle(
                    locationFromEndpoint: pageResponse.Location,
                    trackingCategory: pageResponse.TrackingCategory,
                    commodities,
                    billingPlatforms,
                    planStatuses);
                return OperationResult.Success(bundle);
            }
            catch (Exception ex)
            {
                // The exception is logged here because the message returned to the caller does not
                // carry its details.
                Logger.Error(ex);
                return OperationResult.Failure<PlanGuidanceBundle>(
                    "通信に失敗しました。通信環境を確認して再度お試しください。");
            }
        }

        /// <summary>
        /// Result of FetchCommoditiesAsync; it stores the arrays it is given without copying them,
        /// so its properties expose those same arrays.
        /// </summary>
        public class PlanGuidanceBundle
        {
            /// <summary>
            /// APIサーバーから返されて来た場所．
            /// '&lt;' &amp; '>' はエスケープされていない．
            /// 
            /// 読み込み側では [Uri.UriSchemeHttps] で始まることを前提としても良い．
            /// </summary>
            public string LocationFromEndpoint { get; }

            /// <summary>
            /// プラン案内先のトラッキングカテゴリー．
            /// </summary>
            public string TrackingCategory { get; }
            
            public CommodityInfo[] Commodities { get; }

            public BillingPlatformInfo[] BillingPlatforms { get; }
            
            public PlanStatusInfo[] PlanStatuses { get; }
            
            public PlanGuidanceBundle(
                string locationFromEndpoint,
                string trackingCategory,
                CommodityInfo[] commodities,
                BillingPlatformInfo[] billingPlatforms,
                PlanStatusInfo[] planStatuses)
            {
                LocationFromEndpoint = locationFromEndpoint;
                TrackingCategory = trackingCategory;
                Commodities = commodities;
                BillingPlatforms = billingPlatforms;
                PlanStatuses = planStatuses;
            }
        }

        /// <summary>
        /// One purchasable plan offering. IsActivated is computed by FetchCommoditiesAsync from the
        /// current plan statuses, not taken from the commodity response.
        /// </summary>
        public class CommodityInfo : IPlanCommodityInfo
        {
            public PlanCommodityId PlanCommodityId { get; }

            public PlanId PlanId { get; }

            /// <summary>
            /// プラン価値判定用．
            /// 期間限定プランの場合のみ存在する（プラン価値判定では，
            /// 1ヶ月有料プラントライアル(1month-paid-plan-trial)は
            /// 期間限定プラン(0month-trial-plan)の変種として扱い，
            /// それに応じた BillingProductId を返します）．
            /// </summary>
            public BillingProductId? BillingProductId { get; }

            public BillingPlatformId BillingPlatformId { get; }

            public string Price { get; }

            public bool IsActivated { get; }

            /// <summary>
            /// 終了ずみの一スパン目を表示する．
            /// </summary>
            public bool IsObsolete { get; }
            
            public CommodityInfo(
                PlanCommodityId planCommodityId,
                PlanId planId,
                BillingProductId? billingProductId,
                BillingPlatformId billingPlatformId,
                string price,
                bool isActivated,
                bool isObsolete)
            {
                PlanCommodityId = planCommodityId;
                PlanId = planId;
                BillingProductId = billingProductId;
                BillingPlatformId = billingPlatformId;
                Price = price;
                IsActivated = isActivated;
                IsObsolete = isObsolete;
            }
        }

        /// <summary>
        /// ユーザーへの表示文言．
        /// プラットフォームの名前や，ストアの名前ではないことに注意．
        /// </summary>
        public class BillingPlatformInfo
        {
            public BillingPlatformId BillingPlatformId { get; }

            public string Name { get; }

            public BillingPlatformInfo(BillingPlatformId billingPlatformId, string name)
            {
                BillingPlatformId = billingPlatformId;
                Name = name;
            }
        }

        /// <summary>
        /// One current plan assignment with its reason and expiry as a JstServerDateTime;
        /// PlanCommodityId is null when the status is not tied to a commodity.
        /// </summary>
        public class PlanStatusInfo
        {
            public PlanId PlanId { get; }

            public PlanCommodityId? PlanCommodityId { get; }

            public PlanAssignmentReason Reason { get; }

            public JstServerDateTime ValidUntil { get; }

            public PlanStatusInfo(
                PlanId planId,
                PlanCommodityId? planCommodityId,
                PlanAssignmentReason reason,
                JstServerDateTime validUntil)
            {
                PlanId = planId;
                PlanCommodityId = planCommodityId;
                Reason = reason;
                ValidUntil = validUntil;
            }
        }
    }
}
