// Stands in for the Android host: Android.Views.InputMethods of Mono.Android. The input method
// manager records whether the soft keyboard was asked to show, and for which view.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Views.InputMethods
{
    [Flags] public enum ImeAction { ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7, ImeMaskAction = 255, ImeFlagNoExtractUi = 0x10000000, ImeFlagNoFullscreen = 0x02000000 }
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        public static InputMethodManager FromContext(Android.Content.Context context) => (InputMethodManager)context.GetSystemService(Android.Content.Context.InputMethodService);
        public View ShownFor { get; private set; }
        public bool IsActive() => ShownFor != null;
        public bool IsActive(View view) => ShownFor == view;
        public bool ShowSoftInput(View view, ShowFlags flags) { ShownFor = view; return true; }
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) { var was = ShownFor != null; ShownFor = null; return was; }
        public void RestartInput(View view) { }
    }

}
