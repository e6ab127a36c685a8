/*
 * Reports the OutsiderType of the implementer.
 */
namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface IOutsider
    {
        OutsiderType OutsiderType { get; }
    }
}
