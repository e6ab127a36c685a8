/*
 * Three transition permissions with implicit values 0, 1 and 2.
 */
namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public enum OutsiderTransitionPermission
    {
        CanTransit,
        Ignore,
        DependsOnTransitionStack,
    }
}
