using System.Reactive.Linq;

using Android.Content;
using Android.Util;
using Android.Views;

using Garvivik.Client.Droid.Views.Controls;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Two-line list item used for stamp management rows.
    /// </summary>
    public partial class StampManagementListItem : TwoLineListItem
    {
    }
}
