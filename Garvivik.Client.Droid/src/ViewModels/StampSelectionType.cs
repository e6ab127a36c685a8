/*
 * Two stamp selection kinds with implicit values, Select 0 and Drag 1.
 */
namespace Garvivik.Client.Droid.ViewModels
{
    public enum StampSelectionType
    {
        Select,
        Drag,
    }
}
