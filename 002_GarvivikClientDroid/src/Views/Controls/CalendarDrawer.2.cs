using Android.Content;
using Android.Locations;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Interop;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/CalendarDrawer")]
public partial class CalendarDrawer : LinearLayout, ICleanable
{
    private partial class Adapter : CleanableRecyclerViewAdapter
    {
    }
}
