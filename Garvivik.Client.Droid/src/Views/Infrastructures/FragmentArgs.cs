/*
 * Base types for fragment arguments. CreateFragment serializes the args object into a new bundle
 * under a fixed key and attaches the bundle to a fragment made with its parameterless constructor.
 * FromArgument reads the same key back.
 */
using System;
using Android.OS;
using AndroidX.Fragment.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Helpers;
using MessagePack;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// Fragmentの対象画面の引数を保持する基底クラスです
    public abstract class FragmentArgs
    {
        protected const string KeyOfSerializedData = "SerializedData";

        [NotNull]
        public static TFragmentArgs FromArgument<TFragmentArgs>(Bundle bundle) where TFragmentArgs : FragmentArgs
        {
            // Unlike ActivityArgs.FromIntent, a bundle without serialized args is an error here
            // rather than a null result.
            if(!bundle.ContainsKey(KeyOfSerializedData))
            {
                throw new ArgumentException("Argument must have a SerializedData.", nameof(bundle));
            }

            return BundleSerializer.Get<TFragmentArgs>(bundle, KeyOfSerializedData);
        }
    }

    /// <summary>
    /// TFragmentに対応したFragmentArgsを表します
    /// </summary>
    [MessagePackObject]
    public abstract class FragmentArgs<TFragment> : FragmentArgs where TFragment : global::AndroidX.Fragment.App.Fragment, new()
    {
        /// <summary>
        /// TFragmentオブジェクトを作成し返します
        /// </summary>
        public TFragment CreateFragment()
        {
            var bundle = new Bundle();
            BundleSerializer.Put<object>(bundle, KeyOfSerializedData, this);

            // Setting Arguments before the fragment is added lets the framework keep the bundle
            // when it recreates the fragment.
            var fragment = new TFragment
            {
                Arguments = bundle
            };

            return fragment;
        }
    }
}
