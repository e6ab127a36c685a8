/*
 * Supplies a reactive integer named MaxBandSteps to its consumers.
 */
using JetBrains.Annotations;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface IMaxBandStepsSource
    {
        IReadOnlyReactiveProperty<int> MaxBandSteps { get; }
    }
}
