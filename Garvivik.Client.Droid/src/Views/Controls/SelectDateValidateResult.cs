/*
 * Outcome of a date selection check; Valid is 0, the two failures follow.
 */
namespace Garvivik.Client.Droid.Views.Controls
{
    public enum SelectDateValidateResult
    {
        Valid,
        OutOfSelectableRange,
        NotContainIndicateList,
    }
}
