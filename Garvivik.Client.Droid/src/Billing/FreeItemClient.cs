/*
 * Declares a public class with no members, so it holds no state.
 */
using Android.App;
using Garvivik.Shared;
using Garvivik.Client.Logics;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Core = Android.Net;
using Android.Widget;

namespace Garvivik.Client.Droid.Billing
{
    public class FreeItemClient
    {
    }
}
