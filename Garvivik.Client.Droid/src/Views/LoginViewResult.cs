/*
 * Result returned by the login screen, with a flag marking a canceled login.
 */
using Android.App;
using Android.Content;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    public class LoginViewResult : ViewResult
    {
        [Key(0)]
        public bool IsCanceled { get; set; }
    }
}
