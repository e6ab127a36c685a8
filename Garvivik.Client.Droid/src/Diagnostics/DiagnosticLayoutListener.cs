/*
 * Layout-change listener that logs the new left, top, right and bottom of the view on each layout
 * pass, tagged with the name given at construction; old bounds are not logged.
 */
using Android.Views;
using Java.Lang;

namespace Garvivik.Client.Droid.Diagnostics
{
    public class DiagnosticLayoutListener : Object, View.IOnLayoutChangeListener
    {
        private readonly string _name;
        public DiagnosticLayoutListener(string name)
        {
            _name = name;
        }
        public void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
        {
            Logger.Info($"OnLayout {_name} L:{left} T:{top} R:{right} B:{bottom}");
        }
    }
}
