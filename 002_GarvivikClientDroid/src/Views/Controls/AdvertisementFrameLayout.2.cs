using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.FiveAd.Sdk;
using Com.FiveAd.Sdk.Vast;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Advertisement;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls.Interfaces;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/AdvertisementFrameLayout")]
public partial class AdvertisementFrameLayout : FrameLayout, ICleanable
{
}
