/*
 * Starts placing a stamp, cancellable through the given token.
 */
using System.Threading;
using Garvivik.Client.Stamps;

namespace Garvivik.Client.Droid.Views
{
    public interface IStampPlaceableFragment
    {
        void StartStampPlacing(GarvivikStamp stamp, CancellationToken token);
    }
}
