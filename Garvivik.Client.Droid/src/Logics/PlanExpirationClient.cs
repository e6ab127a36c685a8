/*
 * Keeps a GarvivikApiClient in a single readonly field; the class shown declares no other members.
 */
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Miscellaneous.PlanExpiration;
using Garvivik.Client.Serialization.Converters;
using Garvivik.Shared.Commands.Payment;
using Garvivik.Shared.Commands.UserPlan;
using Garvivik.Shared.Results.Payment;
using Garvivik.Shared.Results.UserPlan;

#nullable enable
namespace Garvivik.Client.Droid.Logics
{
    /// <summary>
    /// Implements IPlatformCommerceApiClient on top of a GarvivikApiClient.
    /// </summary>
    public class PlanExpirationClient : IPlatformCommerceApiClient
    {
        /// <summary>
        /// Readonly, so the client is fixed for this object's lifetime.
        /// </summary>
        readonly GarvivikApiClient _client;
    }
}
