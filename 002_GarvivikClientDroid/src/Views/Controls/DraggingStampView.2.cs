using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using JetBrains.Annotations;
using Color = Android.Graphics.Color;
using Exception = System.Exception;
using IMenu = Android.Views.IMenu;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/DraggingStampView")]
[UsedImplicitly]
public sealed partial class DraggingStampView : View
{
    /// <summary>
    /// The empty constructor leaves the object in its default state.
    /// </summary>
    public class DraggingStampMovement
    {
        public DraggingStampMovement()
        {
        }
    }

    public class DraggingStampCreation
    {
        public DraggingStampCreation()
        {
        }
    }
}
