/*
 * Preparation result of the iOS migration, giving a guide page URL string.
 */
namespace Garvivik.Shared.Responses.Migration.iOS
{
    public class iOSV3ToV4MigrationPreparationResponse
    {
        public string GuidePageUrl { get; set; }
    }
}
