/*
 * Activity-based web contents action handler that holds the GarvivikActivityBase it acts on.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views.Components
{
    internal partial class WebContentsActivityActionHandler : WebContentsActionHandlerBase
    {
        private readonly GarvivikActivityBase _activity;
    }
}
