using Android.Runtime;
using Android.Widget;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/ColorExpander")]
public partial class ColorExpander : LinearLayout
{
}
