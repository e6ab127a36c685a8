/*
 * Base class for bottom-sheet dialog arguments that packs itself into a Bundle. When the dialog is
 * created for a result type other than its default, it also records that type's full name, so the
 * name travels with the arguments.
 */
using System;

using AndroidX.Fragment.App;

using Android.OS;

using MessagePack;

using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    [MessagePackObject]
    public abstract class BottomSheetDialogArgs<TDefaultResult> : FragmentArgs where TDefaultResult : DialogResult
    {
        private static readonly Type _defaultResultType = typeof(TDefaultResult);

        [Key(0)]
        public string? ResultTypeOverride { get; set; }

        public Bundle ToBundle<TTargetResult>() where TTargetResult : DialogResult
        {
            var resultType = typeof(TTargetResult);
            // Only a differing type is written. With the default type, any value already stored in
            // ResultTypeOverride is left unchanged.
            if (_defaultResultType != resultType) { ResultTypeOverride = resultType.FullName; }

            var bundle = new Bundle();
            BundleSerializer.Put<object>(bundle, KeyOfSerializedData, this);
            return bundle;
        }
    }
}
