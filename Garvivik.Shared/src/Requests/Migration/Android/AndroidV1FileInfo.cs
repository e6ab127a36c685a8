/*
 * Describes one file by its full path, size, and creation and update times.
 * AndroidV1ToV4MigrationErrorContent carries an array of these.
 */
namespace Garvivik.Shared.Requests.Migration.Android
{
    public class AndroidV1FileInfo
    {
        public string Fullpath { get; set; }

        public FileSize Size { get; set; }

        public JstClientDateTime CreatedAt { get; set; }

        public JstClientDateTime UpdatedAt { get; set; }
    }
}
