/*
 * Base for the arguments of overlay screens, which are opened over the current top activity. Start
 * hands the args to that activity when it is a GarvivikActivityBase. Otherwise Start packs them
 * into a TransitToOverlay intent, and GetArgsOrNull reads them back from such an intent. The
 * generic subclass builds the intent that launches the overlay activity itself.
 */
using Android.App;
using Android.Content;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Serialization.MessagePack;
using MessagePack;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// false selects integer keys, so members are stored by their Key number, not by name.
    /// </summary>
    [MessagePackObject(false)]
    public abstract class OverlayActivityArgs : ActivityArgs
    {
        private const string _keyOfOverlayActivityArgs = nameof(_keyOfOverlayActivityArgs);

        public const string ActionTransitToOverlay = "jp.co.garvivik.ActionTransitToOverlay";

        /// <summary>
        /// Left out of the serialized form; each subclass computes its own priority.
        /// </summary>
        [IgnoreMember]
        public abstract OverlayPriority Priority { get; }

        /// <summary>
        /// Serialized under key 0, so it travels both in the overlay intent bytes and in the intent
        /// ToIntent builds.
        /// </summary>
        [Key(0)]
        public ReadOnlyAbstractList<OverlayActivityArgs> PendingArgs { get; set; }

        /// <summary>
        /// Every overlay answers Ignore to outsider transition requests, whatever the requested
        /// args.
        /// </summary>
        public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args) => OutsiderTransitionPermission.Ignore;

        public void Start(Context context)
        {
            if (PlatformGarvivikApplication.Current.CurrentActivity.Value is GarvivikActivityBase topActivity)
            {
                topActivity.TransitToOverlay(this);
            }
            else
            {
                // The whole args object, pending list included, is serialized to bytes for the
                // intent extra.
                var bytes = BundleSerializer.SerializeTypeless(this);
                var intent = new Intent(ActionTransitToOverlay).PutExtra(_keyOfOverlayActivityArgs, bytes);
                if (!GarvivikActivityBase.TryStartActivityOnTop(context, intent, this, out var activity))
                {
                    Logger.Info($"Overlay を開こうとしましたが、TopActivity が {nameof(GarvivikActivityBase)} ではないため無視します (ActivityArgs: {GetType().FullName}, TopActivity: {activity?.ClassName})。");
                }
            }
        }

        /// <summary>
        /// Returns null when the extra is missing, when it holds no bytes, or when it deserializes
        /// to something that is not overlay args.
        /// </summary>
        public static OverlayActivityArgs GetArgsOrNull(Intent intent)
        {
            if (!intent.HasExtra(_keyOfOverlayActivityArgs))
            {
                return null;
            }

            var bytes = intent.GetByteArrayExtra(_keyOfOverlayActivityArgs);
            if (bytes == null)
            {
                return null;
            }

            var childArgs = BundleSerializer.DeserializeTypeless(bytes);
            return childArgs as OverlayActivityArgs;
        }
    }

    public abstract class OverlayActivityArgs<TActivity> : OverlayActivityArgs where TActivity : Activity
    {
        public override Intent ToIntent(Context context)
        {
            var intent = new Intent(context, typeof(TActivity));
            // Stores this object under the inherited KeyOfSerializedData, not under the overlay
            // extra key that Start uses.
            BundleSerializer.Put<object>(intent, KeyOfSerializedData, this);
            return intent;
        }
    }
}
