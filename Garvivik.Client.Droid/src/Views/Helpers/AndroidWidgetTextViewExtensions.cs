using System;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

namespace Garvivik.Client.Droid.Views.Helpers
{
    /// <summary>
    /// Movement methods for text views that show text from the server.
    /// </summary>
    public static class AndroidWidgetTextViewExtensions
    {
        /// <summary>
        /// Links are tappable; a link to the app's own universal links (garvivik.com/L/..., the ones
        /// LinkHandlerActivity receives) opens its screen in the app instead of the browser, when
        /// UniversalLinksHandler knows it. Other links open as usual.
        /// </summary>
        public static IMovementMethod CreateLinkMovementMethodWithReplaceGarvivikUrlsSupports()
        {
            return new ReplaceGarvivikUrlsLinkMovementMethod();
        }

        private class ReplaceGarvivikUrlsLinkMovementMethod : LinkMovementMethod
        {
            public override bool OnTouchEvent(TextView widget, ISpannable buffer, MotionEvent e)
            {
                if (e.Action == MotionEventActions.Up && widget.Layout != null)
                {
                    var line = widget.Layout.GetLineForVertical((int) e.GetY() - widget.PaddingTop + widget.ScrollY);
                    var offset = widget.Layout.GetOffsetForHorizontal(line, e.GetX() - widget.PaddingLeft + widget.ScrollX);
                    foreach (var span in buffer.GetSpans(offset, offset, null))
                    {
                        if (span is URLSpan urlSpan
                            && Uri.TryCreate(urlSpan.URL, UriKind.Absolute, out var uri)
                            && (uri.Scheme == "http" || uri.Scheme == "https")
                            && string.Equals(uri.Host, "garvivik.com", StringComparison.OrdinalIgnoreCase)
                            && uri.AbsolutePath.StartsWith("/L/", StringComparison.Ordinal)
                            && UniversalLinksHandler.HandleLink(uri))
                            return true;
                    }
                }

                return base.OnTouchEvent(widget, buffer, e);
            }
        }
    }
}
