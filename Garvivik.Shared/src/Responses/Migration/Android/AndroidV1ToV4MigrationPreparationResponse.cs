/*
 * Preparation result of the Android migration, giving a guide page URL string.
 */
namespace Garvivik.Shared.Responses.Migration.Android
{
    public class AndroidV1ToV4MigrationPreparationResponse
    {
        public string GuidePageUrl { get; set; }
    }
}
