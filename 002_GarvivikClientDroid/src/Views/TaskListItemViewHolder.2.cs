using System.Reactive.Linq;
using System.Reactive.Subjects;

using Android.App;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;

using Google.Android.Material.Chip;

using Garvivik.Client.Droid.Animations;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared.Media;
using Garvivik.Shared.Miscellaneous;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// View holder for one task row.
    /// </summary>
    public partial class TaskListItemViewHolder : RecyclerViewViewHolder
    {
    }
}
