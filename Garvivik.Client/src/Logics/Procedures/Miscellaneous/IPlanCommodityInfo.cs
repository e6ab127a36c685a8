/*
 * Exposes the plan and plan-commodity identifiers of one item, plus a billing product id that may
 * be null.
 */
using Garvivik.Shared;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Repositories;
using Garvivik.Client.Logics.Domains.Shop;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public interface IPlanCommodityInfo
    {
        PlanId PlanId { get; }
        PlanCommodityId PlanCommodityId { get; }
        BillingProductId? BillingProductId { get; }
    }
}
