/*
 * The four main tab content kinds, Calendar first at 0.
 */
namespace Garvivik.Client.Droid.Views
{
    public enum MainTabContentKind
    {
        Calendar,
        ToDo,
        DiaryNote,
        Miscellaneous,
    }
}
