using System.Reactive.Disposables;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Components;
using JSONSerializable = Garvivik.Client.Droid.Views.Infrastructures.JSONSerializable;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/SearchToolbar")]
public partial class SearchToolbar : GarvivikToolbar
{
}
