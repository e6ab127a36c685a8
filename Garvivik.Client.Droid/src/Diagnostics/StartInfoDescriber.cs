/*
 * Declares a public class with no members, so it holds no state.
 */
using System;
using Android.Content;
using Android.OS;
using JavaObject = Java.Lang.Object;
using Garvivik.Client.Droid.BroadcastReceivers;

namespace Garvivik.Client.Droid.Diagnostics
{
    public class StartInfoDescriber
    {
    }
}
