using Android.Content;
using Garvivik.Client.Droid.Serialization;
using Android.App;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Serialization.Droid.Converters;
using MessagePack;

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

        /// <summary>
        /// Opens the screen on top of the current one, or starts it directly when no screen of
        /// this app is current.
        /// </summary>
        [MessagePackObject(false)]
        public class Simple : OutsiderTransitionOptions
        {
            public override void HandleTransition(Context context, OutsiderTransitionArgs outsiderTransitionArgs)
            {
                outsiderTransitionArgs.TransitIfPossible(context);
            }
        }

        [MessagePackObject(false)]
        public partial class MainTab : OutsiderTransitionOptions
        {
            private IInitialContentFragmentArgs? _initialContentArgs;

            [Key(0)]
            public IInitialContentFragmentArgs? InitialContentArgs { get; set; }

            /// <summary>
            /// A direct start stacks the main tabs beneath the screen, opened on the content these
            /// options carry, so Back lands on the main tabs instead of leaving the app.
            /// </summary>
            public override void HandleTransition(Context context, OutsiderTransitionArgs outsiderTransitionArgs)
            {
                outsiderTransitionArgs.TransitIfPossible(context, activityArgs =>
                    TaskStackBuilder.Create(context)
                        .AddNextIntent(new MainTabActivity.Args
                        {
                            InitialContentKind = InitialContentArgs?.ContentKind ?? default(MainTabContentKind),
                            InitialContentArgs = InitialContentArgs,
                        }.ToIntent(context))
                        .AddNextIntent(activityArgs.ToIntent(context))
                        .StartActivities());
            }
        }

        /// <summary>
        /// A direct start brings a running instance of the screen to the front instead of starting
        /// another one.
        /// </summary>
        [MessagePackObject(false)]
        public class BringToFrontOrStart : OutsiderTransitionOptions
        {
            public override void HandleTransition(Context context, OutsiderTransitionArgs outsiderTransitionArgs)
            {
                outsiderTransitionArgs.TransitIfPossible(context, activityArgs =>
                    context.StartActivity(activityArgs.ToIntent(context).SetFlags(ActivityFlags.NewTask | ActivityFlags.ReorderToFront)));
            }
        }
    }
}
