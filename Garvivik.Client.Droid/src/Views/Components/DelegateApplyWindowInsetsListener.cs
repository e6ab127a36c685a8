using System;
using Android.Views;
using AndroidX.Core.View;

namespace Garvivik.Client.Droid.Views.Components
{
    /// <summary>
    /// Adapts a delegate to the Java listener interface. It derives from Java.Lang.Object so
    /// Android can hold and call it.
    /// </summary>
    public class DelegateApplyWindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
    {
        private readonly Func<View?, WindowInsetsCompat, WindowInsetsCompat> _handler;

        public DelegateApplyWindowInsetsListener(Func<View?, WindowInsetsCompat, WindowInsetsCompat> handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Called when a new WindowInsets has been dispatched to this view.
        /// </summary>
        /// <param name="v">will be the view instance that the WindowInsetsCompat listener is
        ///          associated with</param>
        /// <param name="insets">the current insets for this view.</param>
        /// <returns>The insets returned by the handler.</returns>
        public WindowInsetsCompat OnApplyWindowInsets(View? v, WindowInsetsCompat insets) => _handler(v, insets);
    }
}
