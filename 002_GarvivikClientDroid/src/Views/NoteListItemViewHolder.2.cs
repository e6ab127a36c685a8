using Android.Animation;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;

using Garvivik.Client.Droid.Animations;
using Garvivik.Client.Droid.Themes;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Themes;
using Garvivik.Shared.Miscellaneous;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// View holder for one note row in a list.
    /// </summary>
    public partial class NoteListItemViewHolder : RecyclerViewViewHolder
    {
    }
}
