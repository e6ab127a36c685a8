/*
 * Request body carrying a single stamp set id and nothing else.
 */
namespace Garvivik.Shared.Requests.Commerce
{
    public class GetBuiltinStampSetDetailsRequest
    {
        /// <summary>
        /// スタンプセットID
        /// </summary>
        public StampSetId StampSetId { get; set; }
    }
}
