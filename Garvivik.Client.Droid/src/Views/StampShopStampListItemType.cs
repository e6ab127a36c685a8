/*
 * Rows of the stamp shop list are either stamps or advertisements.
 */
namespace Garvivik.Client.Droid.Views
{
    public enum StampShopStampListItemType
    {
        Stamp,
        Advertisement,
    }
}
