using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views.Controls;

/// <summary>
/// 「時間」エリアだけのView
/// </summary>
[Register("jp/co/garvivik/views/controls/SingleTime")]
public partial class SingleTime : RelativeLayout
{
}
