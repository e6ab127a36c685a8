/*
 * Base for results a view returns through an Intent. ToIntent stores the concrete type's full name
 * and the serialized object. FromIntent reads the object back as T, and GetResultType reads only
 * the name. Result is marked IgnoreMember, so it is left out of the serialized data and defaults
 * to Ok.
 */
using System;
using Android.App;
using Android.Content;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Serialization;
using MessagePack;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    [MessagePackObject]
    public abstract class ViewResult
    {
        protected const string KeyOfType = "Type";
        protected const string KeyOfSerializedData = "SerializedData";

        public Intent ToIntent()
        {
            Intent intent = new Intent();
            intent.PutExtra(KeyOfType, GetType().FullName);
            // Stores the whole object under the data key through the Put extension.
            intent.Put<object>(KeyOfSerializedData, this);
            return intent;
        }

        [NotNull]
        public static T FromIntent<T>( Intent intent)
            where T : ViewResult
        {
            // Throws ArgumentException when the serialized data is missing, instead of returning
            // null.
            if (!intent.HasExtra(KeyOfSerializedData))
                throw new ArgumentException($"{nameof(Result)} must have a {KeyOfSerializedData}.", nameof(intent));
            return intent.Get<T>(KeyOfSerializedData)!;
        }

        public static string? GetResultType(Intent? intent)
        {
            // Gives null for a null intent or one with no type name.
            return intent?.GetStringExtra(KeyOfType);
        }

        [IgnoreMember]
        public Result Result { get; set; } = Result.Ok;
    }
}
