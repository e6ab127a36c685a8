using Android.Content;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.BusinessDomains.Billing;
using Garvivik.Client.Droid.Views.BusinessDomains.CalendarSupporting.Drawers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Serialization.Droid.Converters;

namespace Garvivik.Client.Droid.BroadcastReceivers
{
    [Union(0, typeof(Simple))]
    [Union(1, typeof(MainTab))]
    [Union(2, typeof(BringToFrontOrStart))]
    public abstract partial class OutsiderTransitionOptions : IOutsiderTransitionOptions
    {
        /// <summary>
        /// Each subtype performs the screen change its own way. Subtypes are serialized by union
        /// tags 0 to 2, and serialized payloads carry those tags, so a tag must never be
        /// reassigned.
        /// </summary>
        public abstract void HandleTransition(Context context, OutsiderTransitionArgs outsiderTransitionArgs);

        public partial class MainTab : OutsiderTransitionOptions
        {
            private IInitialContentFragmentArgs? _initialContentArgs;

            public IInitialContentFragmentArgs? InitialContentArgs { get; set; }
        }
    }
}
