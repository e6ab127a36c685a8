/*
 * Carries a request to open an outsider screen: the target ActivityArgs, which also serves as the
 * IOutsider, plus optional transition options. The request can be handed directly to the top
 * activity, or packed into an intent with the TryTransitToOutsider action, whose extras hold the
 * args and the options serialized to bytes. FromIntent rebuilds the request on the receiving side,
 * reading the same two keys that ToIntent writes.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Serialization;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public sealed class OutsiderTransitionArgs
    {
        /// <summary>
        /// nameof makes each key string equal to its constant's name, so renaming a constant
        /// changes the extra key.
        /// </summary>
        private const string _keyOfActivityArgs = nameof(_keyOfActivityArgs);
        private const string _keyOfTransitionOptions = nameof(_keyOfTransitionOptions);

        public const string ActionTryTransitToOutsider = "jp.co.garvivik.ActionTryTransitToOutsider";

        [NotNull] public IOutsider Outsider { get; }
        [NotNull] public ActivityArgs ActivityArgs { get; }
        public IOutsiderTransitionOptions TransitionOptions { get; }

        public OutsiderTransitionArgs([NotNull] IOutsider outsider, [NotNull] ActivityArgs activityArgs, IOutsiderTransitionOptions transitionOptions = null)
        {
            Outsider = outsider;
            ActivityArgs = activityArgs;
            TransitionOptions = transitionOptions;
        }

        public void TransitIfPossible(Context context)
        {
            // When the top activity is not a GarvivikActivityBase, the request is only logged and
            // nothing opens.
            if (!GarvivikActivityBase.TryStartActivityOnTop(context, ToIntent(), ActivityArgs, out var topActivity))
            {
                Logger.Info($@"Outsider を開こうとしましたが、TopActivity が {nameof(GarvivikActivityBase)} ではないため無視します (ActivityArgs: {ActivityArgs.GetType().FullName}, TopActivity: {topActivity?.ClassName})。");
            }
        }

        public void TransitIfPossible(Context context, Action<ActivityArgs> directStartActivity)
        {
            // Goes straight to the current top activity when it is a GarvivikActivityBase.
            // Otherwise it falls back to an intent, and directStartActivity is passed as the way
            // to start the screen.
            if (PlatformGarvivikApplication.Current.CurrentActivity.Value is GarvivikActivityBase topActivity)
            {
                // Passes this whole request, options included, without going through an intent.
                topActivity.TryTransitToOutsider(this);
            }
            else if (!GarvivikActivityBase.TryStartActivityOnTop(context, ToIntent(), () => directStartActivity(ActivityArgs), out var currentTopActivity))
            {
                Logger.Info($@"Outsider を開こうとしましたが、TopActivity が {nameof(GarvivikActivityBase)} ではないため無視します (ActivityArgs: {ActivityArgs.GetType().FullName}, TopActivity: {currentTopActivity?.ClassName})。");
            }
        }

        public Intent ToIntent()
        {
            var intent = new Intent(ActionTryTransitToOutsider);
            // Both values go through the typeless serializer so FromIntent can cast them back to
            // their types; TransitionOptions is passed even when it is null.
            intent.PutExtra(_keyOfActivityArgs, BundleSerializer.SerializeTypeless(ActivityArgs));
            intent.PutExtra(_keyOfTransitionOptions, BundleSerializer.SerializeTypeless(TransitionOptions));
            return intent;
        }

        public static OutsiderTransitionArgs FromIntent(Intent intent)
        {
            // The cast throws InvalidCastException if the payload is not ActivityArgs.
            var activityArgs = (ActivityArgs)BundleSerializer.DeserializeTypeless(intent.GetByteArrayExtra(_keyOfActivityArgs));
            // The same object fills both Outsider and ActivityArgs, so args that do not implement
            // IOutsider are rejected with ArgumentException.
            var outsider = (activityArgs as IOutsider) ?? throw new ArgumentException($"{activityArgs} must implement {nameof(IOutsider)}", nameof(activityArgs));
            // Options of another type, or no options, become null instead of failing.
            var transitionOptions = BundleSerializer.DeserializeTypeless(intent.GetByteArrayExtra(_keyOfTransitionOptions)) as IOutsiderTransitionOptions;
            return new OutsiderTransitionArgs(outsider, activityArgs, transitionOptions);
        }

        /// <summary>
        /// The constraint makes the args serve as their own outsider, with no transition options.
        /// </summary>
        public static OutsiderTransitionArgs Create<T>(T activityArgs) where T : ActivityArgs, IOutsider => new OutsiderTransitionArgs(activityArgs, activityArgs);

        public static OutsiderTransitionArgs Create<T, TOptions>(T activityArgs, TOptions transitionOptions)
            where T : ActivityArgs, IOutsider
            where TOptions : IOutsiderTransitionOptions
        {
            return new OutsiderTransitionArgs(activityArgs, activityArgs, transitionOptions);
        }
    }
}
