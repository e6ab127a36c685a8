using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Infrastructures.Extensions;
using Garvivik.Client.Reactive;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Android.Graphics.Drawables;
using Garvivik.Client.Droid.Logics;
using JSONSerializable = Garvivik.Client.Droid.Views.Infrastructures.JSONSerializable;

namespace Garvivik.Client.Droid.Views.Controls;

public partial class ShopExternalLink : FrameLayout
{
}
