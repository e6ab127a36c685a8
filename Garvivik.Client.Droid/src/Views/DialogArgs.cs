/*
 * Base for serializable dialog arguments: it holds keys 0 to 3, which all dialogs share, and
 * writes the whole object into a Bundle under KeyOfSerializedData. Subclasses add their own fields
 * from key 4 upward.
 */
using System;

using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;
using Android.OS;

namespace Garvivik.Client.Droid.Views
{
    [MessagePackObject(false)]
    public abstract class DialogArgs<TDefaultResult> : FragmentArgs
    where TDefaultResult : DialogResult
    {
        private static readonly Type _defaultResultType = typeof(TDefaultResult);

        [Key(0)]
        public string ResultTypeOverride { get; set; }

        [Key(1)]
        public string Title { get; set; }

        [Key(2)]
        public string Message { get; set; }

        [Key(3)]
        public bool Cancelable { get; set; }

        public Bundle ToBundle<TTargetResult>()
        where TTargetResult : DialogResult
        {
            var type = typeof(TTargetResult);
            // With the default result type, ResultTypeOverride stays unset; for example, ToBundle
            // of AnonymousResult on its own Args writes no override, while a subclass stores its
            // full name.
            if (_defaultResultType != type)
            {
                ResultTypeOverride = type.FullName;
            }

            var bundle = new Bundle();
            BundleSerializer.Put<object>(bundle, KeyOfSerializedData, this);
            return bundle;
        }
    }
}
