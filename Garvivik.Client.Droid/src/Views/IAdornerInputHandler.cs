/*
 * Handles one adorner input at a location and returns a bool.
 */
using Garvivik.Client.Droid.Logics.Calendar.Adorner;

namespace Garvivik.Client.Droid.Views
{
    public interface IAdornerInputHandler
    {
        bool Handle(AdornerInputType inputType, AdornerLocation location);
    }
}
