using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Google.Android.Material.Tabs;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Properties;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/ThemeTabLayout")]
public partial class ThemeTabLayout : TabLayout
{
}
