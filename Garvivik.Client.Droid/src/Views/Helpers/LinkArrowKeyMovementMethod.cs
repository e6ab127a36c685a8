/*
 * Lets D-pad and arrow keys move between the clickable spans visible in a TextView, selecting one
 * link at a time. Enter or D-pad center clicks the selected link. Up and Left go to the previous
 * link, while Down and Right go to the next. When no link qualifies, normal cursor movement
 * applies. On touch, a link under the finger is selected on press and clicked on release. A
 * zero-length marker span records that focus arrived backward, so the first Up starts from the end
 * of the text.
 */
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;
using Object = Java.Lang.Object;

namespace Garvivik.Client.Droid.Views.Helpers
{
    /// <summary>
    /// http://stackoverflow.com/a/17907243
    /// より移して訳した
    ///
    /// 上下左右のキーでリンクが移動できるようにする <see cref="ArrowKeyMovementMethod"/>
    /// </summary>
    public class LinkArrowKeyMovementMethod : ArrowKeyMovementMethod
    {
        /// <summary>
        /// A shared marker span, placed at offset 0 of a text. Its presence tells Action that focus
        /// came in backward and has no selection yet.
        /// </summary>
        private static readonly NoCopySpanConcrete _fromBelow = new NoCopySpanConcrete();

        public override bool CanSelectArbitrarily()
        {
            // Returning true lets the selection be placed anywhere, which the link selection below
            // relies on.
            return true;
        }

        public override void Initialize(TextView widget, ISpannable text)
        {
            base.Initialize(widget, text);
            // A freshly attached text starts with no backward-focus marker.
            text?.RemoveSpan(_fromBelow);
        }

        public override void OnTakeFocus(TextView view, ISpannable text, FocusSearchDirection dir)
        {
            base.OnTakeFocus(view, text, dir);
            if (dir.HasFlag(FocusSearchDirection.Backward)) {
                // The marker is set only when focus comes in backward; any other direction clears
                // a stale marker.
                text?.SetSpan(_fromBelow, 0, 0, SpanTypes.ExclusiveInclusive);
            } else {
                text?.RemoveSpan(_fromBelow);
            }
        }

        protected override bool HandleMovementKey(TextView widget, ISpannable buffer, Keycode keyCode, int movementMetaState, KeyEvent e)
        {
            switch (keyCode) {
                case Keycode.DpadCenter:
                case Keycode.Enter:
                    // Only a first key-down without modifiers asks Action to click. When Action
                    // returns false, the key falls through to the base handling.
                    if (KeyEvent.MetaStateHasNoModifiers((MetaKeyStates) movementMetaState)) {
                        if (e.Action == KeyEventActions.Down && e.RepeatCount == 0 && Action(ActionKind.Click, widget, buffer)) {
                            return true;
                        }
                    }
                    break;
            }

            return base.HandleMovementKey(widget, buffer, keyCode, movementMetaState, e);
        }

        protected override bool Up(TextView widget, ISpannable buffer)
        {
            // Link navigation comes first; the base cursor movement runs only when no link was
            // selected.
            return Action(ActionKind.Up, widget, buffer) || base.Up(widget, buffer);
        }

        protected override bool Down(TextView widget, ISpannable buffer)
        {
            return Action(ActionKind.Down, widget, buffer) || base.Down(widget, buffer);
        }

        protected override bool Left(TextView widget, ISpannable buffer)
        {
            // Left behaves like Up, moving to the previous link.
            return Action(ActionKind.Up, widget, buffer) || base.Left(widget, buffer);
        }

        protected override bool Right(TextView widget, ISpannable buffer)
        {
            // Right behaves like Down, moving to the next link.
            return Action(ActionKind.Down, widget, buffer) || base.Right(widget, buffer);
        }


        private enum ActionKind
        {
            Click,
            Up,
            Down
        }

        /// <summary>
        /// Works only on links in the lines currently scrolled into view. It returns true when it
        /// changed the selection, and false otherwise.
        /// </summary>
        private bool Action(ActionKind what, TextView widget, ISpannable buffer)
        {
            var layout = widget.Layout;

            // The visible text area runs from the scroll offset down one view height minus the
            // vertical padding. Those two bounds are converted to lines and then to the character
            // range from first to last.
            var padding = widget.TotalPaddingTop + widget.TotalPaddingBottom;
            var areaTop = widget.ScrollY;
            var areaBot = areaTop + widget.Height - padding;

            var lineTop = layout.GetLineForVertical(areaTop);
            var lineBot = layout.GetLineForVertical(areaBot);

            var first = layout.GetLineStart(lineTop);
            var last = layout.GetLineEnd(lineBot);

            // These are the clickable spans that touch the visible character range. A null result
            // from GetSpans becomes an empty array.
            var actives = ((ISpanned) buffer).GetSpans(first, last, Java.Lang.Class.FromType(typeof(ClickableSpan)))?.Cast<ClickableSpan>().ToArray() ?? Array.Empty<ClickableSpan>();
            var selStart = Selection.GetSelectionStart(buffer);
            var selEnd = Selection.GetSelectionEnd(buffer);

            // The selection is normalized to start no greater than end, because the anchor may
            // follow the cursor.
            var selectionStart = Math.Min(selStart, selEnd);
            var selectionEnd = Math.Max(selStart, selEnd);

            // With no selection but with the backward marker present, the selection moves to the
            // end of the text. Up then picks the last visible link.
            if (selectionStart < 0 && ((ISpanned) buffer).GetSpanStart(_fromBelow) >= 0) {
                selectionStart = selectionEnd = buffer.Length();
            }

            // A selection past the visible range is pushed to int.MaxValue. A selection before it
            // becomes -1. Both are empty selections.
            if (selectionStart > last) {
                selectionStart = selectionEnd = int.MaxValue;
            }

            if (selectionEnd < first) {
                selectionStart = selectionEnd = -1;
            }

            switch (what) {
                case ActionKind.Click:
                    if (selectionStart != selectionEnd) {
                        // Clicks the first clickable span inside a non-empty selection. An empty
                        // selection does nothing.
                        var links = ((ISpanned) buffer).GetSpans(selectionStart, selectionEnd, Java.Lang.Class.FromType(typeof(ClickableSpan)))?.FirstOrDefault() as ClickableSpan;

                        if (links is null) {
                            return false;
                        }
                        links.OnClick(widget);
                    }
                    break;
                case ActionKind.Up:
                    var bestStart = -1;
                    var bestEnd = -1;

                    foreach (var span in actives) {
                        var end = ((ISpanned) buffer).GetSpanEnd(span);
                        // Example: with links at 5–10 and 20–25 and the selection 20–25, only the
                        // link ending at 10 qualifies. It is selected with its end as anchor. With
                        // an empty selection, the visible link ending last wins.
                        if (end < selectionEnd || selectionStart == selectionEnd) {
                            if (end > bestEnd) {
                                bestStart = ((ISpanned) buffer).GetSpanStart(span);
                                bestEnd = end;
                            }
                        }
                    }

                    if (bestStart >= 0) {
                        Selection.SetSelection(buffer, bestEnd, bestStart);
                        return true;
                    }
                    break;
                case ActionKind.Down:
                    var directTop = int.MaxValue;
                    var directBot = int.MaxValue;

                    foreach (var item in actives) {
                        int start = ((ISpanned) buffer).GetSpanStart(item);
                        // Example: with the selection 5–10, the link starting at 20 qualifies and
                        // the one starting at 5 does not, so 20–25 is selected. With an empty
                        // selection, the first visible link wins.
                        if (start > selectionStart || selectionStart == selectionEnd) {
                            if (start < directTop) {
                                directTop = start;
                                directBot = ((ISpanned) buffer).GetSpanEnd(item);
                            }
                        }
                    }

                    if (directBot < int.MaxValue) {
                        Selection.SetSelection(buffer, directTop, directBot);
                        return true;
                    }
                    break;
            }

            return false;
        }

        public override bool OnTouchEvent(TextView widget, ISpannable buffer, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Down) {
                var x = (int) e.GetX();
                var y = (int) e.GetY();

                // The touch point is converted to layout coordinates by removing the padding and
                // adding the scroll. It then maps to a line and a character offset.
                x -= widget.TotalPaddingLeft;
                y -= widget.TotalPaddingTop;

                x += widget.ScrollX;
                y += widget.ScrollY;

                var layout = widget.Layout;
                var line = layout.GetLineForVertical(y);
                var off = layout.GetOffsetForHorizontal(line, x);

                var links = ((ISpanned) buffer).GetSpans(off, off, Java.Lang.Class.FromType(typeof(ClickableSpan)))?.FirstOrDefault() as ClickableSpan;
                if (links is null) {
                    // A touch that is not on a link gets the default behavior.
                    return base.OnTouchEvent(widget, buffer, e);
                }

                switch (e.Action) {
                    case MotionEventActions.Up:
                        // Release clicks the link, and press only selects it. Both consume the
                        // event.
                        links.OnClick(widget);
                        break;
                    case MotionEventActions.Down:
                        Selection.SetSelection(buffer, ((ISpanned) buffer).GetSpanStart(links), ((ISpanned) buffer).GetSpanEnd(links));
                        break;
                }

                return true;
            } else {
                return base.OnTouchEvent(widget, buffer, e);
            }
        }

        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        public static LinkArrowKeyMovementMethod Instance { get; } = new LinkArrowKeyMovementMethod();
    }
}
