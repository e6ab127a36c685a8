using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;

namespace Garvivik.Client.Droid.Views.Controls;

public abstract partial class GarvivikToolbar : Toolbar
{
}
