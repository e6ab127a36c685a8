/*
 * Handles the ad-removal purchase. GetCommodityAsync fetches the commodity from the server into a
 * CommodityInfo. PurchaseAsync passes that info to the commerce service and then calls Activate,
 * which records the activation locally and refreshes the user context. Each step logs its
 * exceptions and returns them as an OperationResult with a user-facing message.
 */
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Responses.Commerce;
using System.Linq;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class AdRemoval : ProcedureBase
    {
        /// <summary>
        /// Carries what PurchaseAsync needs. BillingProductId is stored unwrapped here, because
        /// GetCommodityAsync refuses a commodity without one.
        /// </summary>
        public class CommodityInfo
        {
            public AdRemovalCommodityId AdRemovalCommodityId { get; }
            public BillingProductId BillingProductId { get; }
            public   string                  Price                  { get; }

            public CommodityInfo(AdRemovalCommodityId adRemovalCommodityId, BillingProductId billingProductId, string price)
            {
                AdRemovalCommodityId = adRemovalCommodityId;
                BillingProductId     = billingProductId;
                Price                = price;
            }
        }

        public async Task<OperationResult<CommodityInfo>> GetCommodityAsync()
        {
            try
            {
                var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);
                // Only the first commodity in the response is used; any others are ignored.
                var info = (await api.Commerce.GetAdRemovalCommoditiesAsync(new GetAdRemovalCommoditiesRequest()))
                           .Commodities.FirstOrDefault();
                // The null-conditional covers both an empty commodity list and a missing product
                // id. The exception is caught below, so the caller sees the communication-failure
                // message.
                if (info?.BillingProductId == null)
                {
                    throw new System.InvalidOperationException("BillingProductId が空だった");
                }

                return OperationResult.Success(
                    new CommodityInfo(info.AdRemovalCommodityId, info.BillingProductId.Value, info.Price));
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                return OperationResult.Failure<CommodityInfo>("通信に失敗しました。通信環境を確認して再度お試しください。");
            }
        }

        public async Task<OperationResult> PurchaseAsync(CommodityInfo info)
        {
            try
            {
                await GarvivikApplication.Current.CommerceService.ActivateAdRemovalAsync(info.BillingProductId, info.AdRemovalCommodityId);
            }
            catch (Infrastructures.ClientCommerceException ex)
            {
                // The commerce service's own message is shown to the user as is, while any other
                // exception gets the generic purchase-failure text.
                Logger.Error(ex);
                return OperationResult.Failure(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                return OperationResult.Failure("購入に失敗しました。通信環境を確認して再度お試しください。");
            }

            // Local activation runs only after the commerce call has returned without throwing.
            // Activate is also public and can be called on its own.
            return Activate();
        }

        public OperationResult Activate()
        {
            // The timestamp is taken once, before the transaction, and passed to the repository as
            // the activation time.
            var clock = new JstClientDateTime(System.DateTimeOffset.Now);
            try
            {
                using (var db = DbRepositories.AdRemovalWithTransaction())
                {
                    db.ActivateAdRemoval(UserId, clock);
                    db.CompleteTransaction();
                }
                // Reloads the user context only after the transaction has been completed and
                // disposed, so it sees the committed ad-removal state.
                GarvivikApplication.Current.UserContext.Refresh();
                return OperationResult.Success();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                return OperationResult.Failure("購入に失敗しました。通信環境を確認して再度お試しください。");
            }
        }
    }
}
