namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// Extra instructions for how an outside entry (notification, widget, shortcut) should change
    /// screens; carried serialized beside the activity args of an <see cref="OutsiderTransitionArgs"/>.
    /// </summary>
    public interface IOutsiderTransitionOptions
    {
    }
}
