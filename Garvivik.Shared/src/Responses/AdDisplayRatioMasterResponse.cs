/*
 * Master row pairing a device type and an ad type with an integer display ratio.
 */
namespace Garvivik.Shared.Responses
{
    public class AdDisplayRatioMasterResponse : MasterResponseBase
    {
        public AdDisplayRatioId AdDisplayRatioId { get; set; }
        public DeviceTypes DeviceType { get; set; }
        public AdType AdType { get; set; }
        public int Ratio { get; set; }
    }
}
