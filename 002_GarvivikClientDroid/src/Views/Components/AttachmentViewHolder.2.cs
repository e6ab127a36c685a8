using Android.Views;
using AndroidX.RecyclerView.Widget;
using System.Runtime.CompilerServices;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using AndroidX.Core.Content;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Java.Lang;
using Garvivik.Client.Droid.Views.Infrastructures.Extensions;

namespace Garvivik.Client.Droid.Views.Components;

public partial class AttachmentViewHolder : RecyclerViewViewHolder
{
}
