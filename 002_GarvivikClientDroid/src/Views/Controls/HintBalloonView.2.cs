using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using static Android.Views.View;

namespace Garvivik.Client.Droid.Views.Controls;

public partial class HintBalloonView : FrameLayout
{
}
