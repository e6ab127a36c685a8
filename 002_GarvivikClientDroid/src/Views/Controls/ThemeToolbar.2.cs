using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/ThemeToolbar")]
public partial class ThemeToolbar : GarvivikToolbar
{
}
