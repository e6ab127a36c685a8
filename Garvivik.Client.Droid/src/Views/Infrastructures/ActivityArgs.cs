/*
 * Base types for the arguments an activity is opened with: ToIntent serializes the args object
 * into an intent extra, and FromIntent reads it back. When the opening activity has arguments of
 * its own, ToIntent also stores that activity's whole intent and the type name of its args. This
 * lets FromIntent rebuild CallerArgs one level per screen hop.
 */
using System;
using System.Reactive.Linq;
using Android.Content;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Helpers;
using MessagePack;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// Activityの対象画面の引数を保持する基底クラスです
    public abstract class ActivityArgs
    {
        protected const string KeyOfSerializedData = "SerializedData";
        protected const string KeyOfCallerIntent = "CallerIntent";
        protected const string KeyOfCallerArgsType = "CallerArgsType";

        /// 独自のAndroidIntentオブジェクトに変換したデータを返します
        public abstract Intent ToIntent(Context context);

        /// Activityの呼び出し実行者の情報
        [IgnoreMember]
        public ActivityArgs CallerArgs { get; protected set; }

        /// IntentのextrasからActivityArgsオブジェクトを返します
        public static TActivityArgs FromIntent<TActivityArgs>(Intent intent) where TActivityArgs : ActivityArgs
        {
            // Returns null rather than throwing when the intent is missing or carries no
            // serialized args.
            if(intent == null || !intent.HasExtra(KeyOfSerializedData))
            {
                return default;
            }
            
            var args =  BundleSerializer.Get<TActivityArgs>(intent, KeyOfSerializedData);

            if(intent.HasExtra(KeyOfCallerIntent))
            {
                // The nested caller intent was built by this same ToIntent, so the reflective call
                // re-enters FromIntent with the caller's args type. For screens A, B and C, C's
                // args get B's args as CallerArgs, and B's in turn hold A's.
                var callerArgsType = Type.GetType(intent.GetStringExtra(KeyOfCallerArgsType));
                var callerIntent = (Intent) intent.GetParcelableExtra(KeyOfCallerIntent);
                args.CallerArgs = (ActivityArgs) typeof(ActivityArgs).GetMethod(nameof(FromIntent))
                    .MakeGenericMethod(callerArgsType).Invoke(null, new object[] { callerIntent });
            }

            return args;
        }

        ///  外部の画面へ遷移可能かどうかを返します
        public virtual OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
        {
            return OutsiderTransitionPermission.DependsOnTransitionStack;
        }
    }


    /// TActivityに対応したActivityArgsを表します
    [MessagePackObject]
    public abstract class ActivityArgs<TActivity> : ActivityArgs where TActivity : global::Android.App.Activity
    {
        /// <inheritdoc />
        public override Intent ToIntent(Context context)
        {
            var intent = new Intent(context, typeof(TActivity));
            BundleSerializer.Put<object>(intent, KeyOfSerializedData, this);

            var currentActivity = context.GetGarvivikActivity();
            // A non-null current activity must be a GarvivikActivityBase, because the cast is
            // explicit.
            var callerArgs = ((GarvivikActivityBase)currentActivity)?.TypelessArguments;

            if(callerArgs != null && currentActivity != null)
            {
                intent.PutExtra(KeyOfCallerArgsType, callerArgs.GetType().FullName);
                // The caller's intent is nested whole, including its own caller extras, so the
                // full chain of callers travels inside each new intent.
                intent.PutExtra(KeyOfCallerIntent, currentActivity.Intent);
            }

            return intent;
        }
    }
}
