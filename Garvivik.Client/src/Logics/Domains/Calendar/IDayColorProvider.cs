/*
 * Supplies an optional text color for each calendar day, can be refreshed, and must be disposed.
 */
using Garvivik.Shared.Media;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public interface IDayColorProvider : System.IDisposable
    {
        Color? GetTextColorFor(UserDate date);
        void Refresh();
    }
}
