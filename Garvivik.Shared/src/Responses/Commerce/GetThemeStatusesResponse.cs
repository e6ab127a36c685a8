/*
 * Holds theme statuses; unlike the stamp set statuses, there is no built-in list.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class GetThemeStatusesResponse {       
        public ThemeStatusResponse[] Statuses { get; set; }
    }
}
