// Stands in for the Android host: Android.Text (+ .Style, .Method, .Util) of Mono.Android. Spanned
// text keeps its characters and spans; layouts measure with the paint stand-in's fixed advance.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Graphics;
using Android.Runtime;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes { InclusiveExclusive = 17, InclusiveInclusive = 18, ExclusiveExclusive = 33, ExclusiveInclusive = 34, Composing = 256, Priority = 16711680 }

    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, TextFlagCapCharacters = 4096, TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384, TextFlagAutoCorrect = 32768, TextFlagMultiLine = 131072, TextFlagNoSuggestions = 524288,
        TextVariationUri = 16, TextVariationEmailAddress = 32, TextVariationPassword = 128, TextVariationVisiblePassword = 144,
        TextVariationPersonName = 96, NumberFlagSigned = 4096, NumberFlagDecimal = 8192,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
        int NextSpanTransition(int start, int limit, Java.Lang.Class type);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    /// <summary>A text's selection, kept as two point spans on the text, as Android keeps it.</summary>
    public static class Selection
    {
        static readonly Java.Lang.Object SelectionStart = new(), SelectionEnd = new();
        public static int GetSelectionStart(Java.Lang.ICharSequence text) => text is ISpanned s ? s.GetSpanStart(SelectionStart) : -1;
        public static int GetSelectionEnd(Java.Lang.ICharSequence text) => text is ISpanned s ? s.GetSpanStart(SelectionEnd) : -1;
        public static void SetSelection(ISpannable text, int start, int stop)
        {
            text.SetSpan(SelectionStart, start, start, SpanTypes.ExclusiveInclusive);
            text.SetSpan(SelectionEnd, stop, stop, SpanTypes.ExclusiveInclusive);
        }
        public static void SetSelection(ISpannable text, int index) => SetSelection(text, index, index);
        public static void RemoveSelection(ISpannable text) { text.RemoveSpan(SelectionStart); text.RemoveSpan(SelectionEnd); }
    }

    public interface IEditable : ISpannable
    {
        IEditable Append(string text);
        IEditable Append(Java.Lang.ICharSequence text);
        IEditable Append(char text);
        IEditable Insert(int where, string text);
        IEditable Replace(int st, int en, string text);
        IEditable Delete(int st, int en);
        void Clear();
    }

    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public interface IInputFilter : IJavaObject
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Text with spans: each span has a range and flags.</summary>
    public class SpannableStringInternal : Java.Lang.Object, ISpannable
    {
        protected StringBuilder Chars;
        protected readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> Spans = new();

        protected SpannableStringInternal(string text) { Chars = new StringBuilder(text ?? ""); }
        protected SpannableStringInternal(Java.Lang.ICharSequence text) : this(text?.ToString())
        {
            if (text is ISpanned s) foreach (var o in s.GetSpans(0, s.Length(), null)) Spans.Add((o, s.GetSpanStart(o), s.GetSpanEnd(o), s.GetSpanFlags(o)));
        }

        public int Length() => Chars.Length;
        public char CharAt(int index) => Chars[index];
        public override string ToString() => Chars.ToString();
        public IEnumerator<char> GetEnumerator() => Chars.ToString().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Android's SpannableStringBuilder also throws for a zero-length ExclusiveExclusive
            // span; this stub accepts one.
            if (start < 0 || end > Chars.Length || start > end) throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({start} ... {end}) ends beyond length {Chars.Length}");
            RemoveSpan(what);
            Spans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) => Spans.RemoveAll(s => s.What == what);

        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type)
        {
            var r = new List<Java.Lang.Object>();
            // A non-empty span that only touches a non-empty query range at one edge is returned
            // here, while Android leaves it out.
            foreach (var s in Spans)
                if (s.Start <= end && s.End >= start && (type == null || type.Type.IsInstanceOfType(s.What))) r.Add(s.What);
            return r.ToArray();
        }

        public T[] GetSpans<T>(int start, int end) where T : Java.Lang.Object
        {
            var r = new List<T>();
            foreach (var s in Spans) if (s.Start <= end && s.End >= start && s.What is T t) r.Add(t);
            return r.ToArray();
        }

        public int GetSpanStart(Java.Lang.Object tag) => Spans.Find(s => s.What == tag) is var x && x.What != null ? x.Start : -1;
        public int GetSpanEnd(Java.Lang.Object tag) => Spans.Find(s => s.What == tag) is var x && x.What != null ? x.End : -1;
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => Spans.Find(s => s.What == tag).Flags;

        public int NextSpanTransition(int start, int limit, Java.Lang.Class type)
        {
            int next = limit;
            foreach (var s in Spans)
            {
                if (type != null && !type.Type.IsInstanceOfType(s.What)) continue;
                if (s.Start > start && s.Start < next) next = s.Start;
                if (s.End > start && s.End < next) next = s.End;
            }
            return next;
        }
    }

    public class SpannableString : SpannableStringInternal
    {
        public SpannableString(string source) : base(source) { }
        public SpannableString(Java.Lang.ICharSequence source) : base(source) { }
        public static SpannableString ValueOf(Java.Lang.ICharSequence source) => source as SpannableString ?? new SpannableString(source);
    }

    public class SpannedString : SpannableStringInternal, ISpanned
    {
        public SpannedString(Java.Lang.ICharSequence source) : base(source) { }
        public SpannedString(string source) : base(source) { }
        public static SpannedString ValueOf(Java.Lang.ICharSequence source) => source as SpannedString ?? new SpannedString(source);
    }

    public class SpannableStringBuilder : SpannableStringInternal, IEditable, Java.Lang.IAppendable
    {
        public SpannableStringBuilder() : base("") { }
        public SpannableStringBuilder(string text) : base(text) { }
        public SpannableStringBuilder(Java.Lang.ICharSequence text) : base(text) { }

        public IEditable Append(string text) => Replace(Chars.Length, Chars.Length, text);
        public IEditable Append(char text) => Append(text.ToString());

        public IEditable Append(Java.Lang.ICharSequence text)
        {
            int at = Chars.Length;
            Append(text?.ToString());
            if (text is ISpanned s) foreach (var o in s.GetSpans(0, s.Length(), null)) Spans.Add((o, at + s.GetSpanStart(o), at + s.GetSpanEnd(o), s.GetSpanFlags(o)));
            return this;
        }

        public SpannableStringBuilder Append(Java.Lang.ICharSequence text, Java.Lang.Object what, SpanTypes flags)
        {
            int at = Chars.Length;
            Append(text);
            SetSpan(what, at, Chars.Length, flags);
            return this;
        }

        public SpannableStringBuilder Append(string text, Java.Lang.Object what, SpanTypes flags) => Append(new Java.Lang.String(text ?? ""), what, flags);
        public IEditable Insert(int where, string text) => Replace(where, where, text);
        public IEditable Delete(int st, int en) => Replace(st, en, "");
        public void Clear() { Chars.Clear(); Spans.Clear(); }

        /// <summary>Replaces a range; spans after it move, spans inside it shrink.</summary>
        public IEditable Replace(int st, int en, string text)
        {
            text ??= "";
            // No TextWatcher is notified of the change here, unlike Android's
            // SpannableStringBuilder.
            Chars.Remove(st, en - st).Insert(st, text);
            int delta = text.Length - (en - st);
            for (int i = 0; i < Spans.Count; i++)
            {
                var s = Spans[i];
                // The span flags are ignored: text inserted at a span's end always extends it, and
                // text inserted at its start never does, whereas Android decides both by the
                // inclusive or exclusive flags.
                int ns = s.Start >= en ? s.Start + delta : s.Start > st ? st : s.Start;
                int ne = s.End >= en ? s.End + delta : s.End > st ? st + text.Length : s.End;
                Spans[i] = (s.What, ns, ne, s.Flags);
            }
            return this;
        }
    }

    public class TextPaint : Paint
    {
        public TextPaint() { }
        public TextPaint(PaintFlags flags) : base(flags) { }
        public TextPaint(Paint p) : base(p) { }
        public float Density { get; set; } = 1;
        public int LinkColor { get; set; }
        /// <summary>
        /// Only the Paint fields are copied, so Density and LinkColor keep their old values, unlike
        /// Android, which copies them too.
        /// </summary>
        public void Set(TextPaint tp) => base.Set(tp);
    }

    /// <summary>Text laid out in lines of the given width (fixed advance per character).</summary>
    public abstract class Layout : Java.Lang.Object
    {
        protected readonly List<(int Start, int End)> Lines = new();

        protected Layout(Java.Lang.ICharSequence text, TextPaint paint, int width, Alignment align, float spacingMult, float spacingAdd, bool wraps = true)
        {
            Text = text; Paint = paint; Width = width; spacing = (spacingMult, spacingAdd); alignment = align;
            var s = text?.ToString() ?? "";
            float adv = paint.MeasureText("x");
            // Lines break after a fixed number of characters, not at word boundaries as in
            // Android, and spans never change the measured width.
            int perLine = adv <= 0 || width <= 0 || !wraps ? int.MaxValue : Math.Max(1, (int)(width / adv));
            int i = 0;
            while (i <= s.Length)
            {
                int nl = s.IndexOf('\n', i);
                int hardEnd = nl < 0 ? s.Length : nl;
                int end = Math.Min(hardEnd, i + perLine > hardEnd || perLine == int.MaxValue ? hardEnd : i + perLine);
                Lines.Add((i, end == hardEnd && nl >= 0 ? end + 1 : end));
                i = end == hardEnd ? (nl < 0 ? s.Length + 1 : nl + 1) : end;
                if (nl < 0 && i >= s.Length && end == hardEnd) break;
            }
        }

        readonly (float Mult, float Add) spacing;
        readonly Alignment alignment;
        public Java.Lang.ICharSequence Text { get; }
        public TextPaint Paint { get; }
        public int Width { get; }
        public int LineCount => Lines.Count;
        int LineHeight => (int)MathF.Ceiling(Paint.FontSpacing * spacing.Mult + spacing.Add);
        public int Height => LineCount * LineHeight;
        public int GetLineStart(int line) => Lines[line].Start;
        public int GetLineEnd(int line) => Lines[line].End;
        public int GetLineTop(int line) => line * LineHeight;
        public int GetLineForVertical(int vertical) => Math.Clamp(vertical / Math.Max(1, LineHeight), 0, Math.Max(0, LineCount - 1));
        public int GetLineForOffset(int offset) { for (int i = 0; i < Lines.Count; i++) if (offset < Lines[i].End) return i; return Math.Max(0, Lines.Count - 1); }
        public int GetOffsetForHorizontal(int line, float horiz) => Math.Clamp(Lines[line].Start + (int)(horiz / Math.Max(0.01f, Paint.MeasureText("x"))), Lines[line].Start, Lines[line].End);
        public float GetLineWidth(int line) => Paint.MeasureText(Text.ToString(), Lines[line].Start, Lines[line].End);
        /// <summary>
        /// Always 0 because this stub never ellipsizes a line.
        /// </summary>
        public int GetEllipsisStart(int line) => 0;
        /// <summary>Draws each line at its baseline, placed by the alignment.</summary>
        public virtual void Draw(Canvas canvas)
        {
            var s = Text?.ToString() ?? "";
            for (int i = 0; i < LineCount; i++)
            {
                var (start, end) = Lines[i];
                if (end > start && s[end - 1] == '\n') end--;
                float w = Paint.MeasureText(s, start, end);
                float x = alignment == Alignment.AlignCenter ? (Width - w) / 2 : alignment == Alignment.AlignOpposite ? Width - w : 0;
                // Each line is drawn with the layout's paint alone, so character spans such as
                // colors or sizes are not applied, unlike Android.
                canvas.DrawText(s, start, end, x, GetLineTop(i) - Paint.Ascent(), Paint);
            }
        }
        public static float GetDesiredWidth(Java.Lang.ICharSequence source, TextPaint paint) => paint.MeasureText(source?.ToString());
        public static float GetDesiredWidth(string source, TextPaint paint) => paint.MeasureText(source);

        public enum Alignment { AlignNormal, AlignOpposite, AlignCenter }
    }

    public class StaticLayout : Layout
    {
        public StaticLayout(Java.Lang.ICharSequence source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
            : base(source, paint, width, align, spacingmult, spacingadd) { }
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
            : base(new Java.Lang.String(source ?? ""), paint, width, align, spacingmult, spacingadd) { }

        public sealed class Builder : Java.Lang.Object
        {
            Java.Lang.ICharSequence text; TextPaint paint; int width; Alignment align; float mult = 1, add;
            public static Builder Obtain(Java.Lang.ICharSequence source, int start, int end, TextPaint paint, int width)
                => new Builder { text = new Java.Lang.String(source?.ToString().Substring(start, end - start) ?? ""), paint = paint, width = width };
            public static Builder Obtain(string source, int start, int end, TextPaint paint, int width) => Obtain(new Java.Lang.String(source ?? ""), start, end, paint, width);
            public Builder SetAlignment(Alignment alignment) { align = alignment; return this; }
            public Builder SetLineSpacing(float spacingAdd, float spacingMult) { add = spacingAdd; mult = spacingMult; return this; }
            /// <summary>
            /// Max lines, ellipsizing and fallback line spacing are accepted but ignored, so the
            /// built layout is never truncated, unlike Android.
            /// </summary>
            public Builder SetMaxLines(int maxLines) => this;
            public Builder SetEllipsize(TextUtils.TruncateAt ellipsize) => this;
            public Builder SetUseLineSpacingFromFallbacks(bool useLineSpacingFromFallbacks) => this;
            public StaticLayout Build() => new StaticLayout(text, paint, width, align, mult, add, true);
        }
    }

    public class BoringLayout : Layout
    {
        BoringLayout(Java.Lang.ICharSequence source, TextPaint paint, int outerwidth, Alignment align, float spacingMult, float spacingAdd)
            : base(source, paint, outerwidth, align, spacingMult, spacingAdd, false) { }

        public static Metrics IsBoring(Java.Lang.ICharSequence text, TextPaint paint) => IsBoring(text?.ToString(), paint);

        public static Metrics IsBoring(string text, TextPaint paint) => IsBoring(text, paint, null);
        public static Metrics IsBoring(Java.Lang.ICharSequence text, TextPaint paint, Metrics metrics) => IsBoring(text?.ToString(), paint, metrics);

        /// <summary>Fills <paramref name="metrics"/> (or a new one) for one line of text; null when the text has a line break.</summary>
        public static Metrics IsBoring(string text, TextPaint paint, Metrics metrics)
        {
            // Only a line break makes text not boring here; Android also rejects tabs,
            // right-to-left characters and paragraph spans.
            if (text == null || text.IndexOf('\n') >= 0) return null;
            var m = paint.GetFontMetricsInt();
            metrics ??= new Metrics();
            metrics.Width = (int)MathF.Ceiling(paint.MeasureText(text)); metrics.Ascent = m.Ascent; metrics.Descent = m.Descent; metrics.Top = m.Top; metrics.Bottom = m.Bottom;
            return metrics;
        }

        /// <summary>
        /// The metrics and includePad arguments are ignored in both overloads.
        /// </summary>
        public static BoringLayout Make(string source, TextPaint paint, int outerwidth, Alignment align, float spacingMult, float spacingAdd, Metrics metrics, bool includePad)
            => new BoringLayout(new Java.Lang.String(source ?? ""), paint, outerwidth, align, spacingMult, spacingAdd);
        public static BoringLayout Make(Java.Lang.ICharSequence source, TextPaint paint, int outerwidth, Alignment align, float spacingMult, float spacingAdd, Metrics metrics, bool includePad)
            => new BoringLayout(source, paint, outerwidth, align, spacingMult, spacingAdd);

        public class Metrics : Paint.FontMetricsInt { public int Width; }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(Java.Lang.ICharSequence str) => str == null || str.Length() == 0;
        public static string Join(string delimiter, IEnumerable<object> tokens) => string.Join(delimiter, tokens);
        public static bool Equals(string a, string b) => a == b;
        public static string Ellipsize(string text, TextPaint p, float avail, TruncateAt where)
        {
            if (p.MeasureText(text) <= avail) return text;
            // The where argument is ignored, so text is always cut at its end, even for Start or
            // Middle.
            int n = Math.Max(0, (int)(avail / Math.Max(0.01f, p.MeasureText("x"))) - 1);
            return text.Substring(0, Math.Min(n, text.Length)) + "…";
        }
        public static Java.Lang.ICharSequence Ellipsize(Java.Lang.ICharSequence text, TextPaint p, float avail, TruncateAt where) => new Java.Lang.String(Ellipsize(text?.ToString() ?? "", p, avail, where));
        public static string HtmlEncode(string s) => System.Net.WebUtility.HtmlEncode(s);

        public sealed class TruncateAt : Java.Lang.Object
        {
            TruncateAt(string name) { Name = name; }
            public string Name { get; }
            public static TruncateAt Start { get; } = new TruncateAt("START");
            public static TruncateAt Middle { get; } = new TruncateAt("MIDDLE");
            public static TruncateAt End { get; } = new TruncateAt("END");
        }
    }

    [Flags] public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object { public virtual void UpdateDrawState(TextPaint tp) { } }
    public abstract class MetricAffectingSpan : CharacterStyle { public virtual void UpdateMeasureState(TextPaint textPaint) { } }
    public abstract class ReplacementSpan : MetricAffectingSpan
    {
        public abstract int GetSize(Paint paint, Java.Lang.ICharSequence text, int start, int end, Paint.FontMetricsInt fm);
        public abstract void Draw(Canvas canvas, Java.Lang.ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint);
    }

    public abstract class DynamicDrawableSpan : ReplacementSpan
    {
        protected DynamicDrawableSpan() { }
        protected DynamicDrawableSpan(SpanAlign verticalAlignment) { VerticalAlignment = verticalAlignment; }
        public SpanAlign VerticalAlignment { get; }
        public abstract Android.Graphics.Drawables.Drawable Drawable { get; }
        /// <summary>
        /// The font metrics argument is not filled in, unlike Android, which adjusts it to the
        /// drawable's height.
        /// </summary>
        public override int GetSize(Paint paint, Java.Lang.ICharSequence text, int start, int end, Paint.FontMetricsInt fm) => Drawable?.Bounds.Right ?? 0;
        /// <summary>
        /// Draws nothing, while Android draws the drawable here.
        /// </summary>
        public override void Draw(Canvas canvas, Java.Lang.ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint) { }
    }

    public enum SpanAlign { Bottom = 0, Baseline = 1, Center = 2 }

    public class ImageSpan : DynamicDrawableSpan
    {
        readonly Android.Graphics.Drawables.Drawable drawable;
        public ImageSpan(Android.Graphics.Drawables.Drawable drawable) { this.drawable = drawable; }
        public ImageSpan(Android.Graphics.Drawables.Drawable drawable, SpanAlign verticalAlignment) : base(verticalAlignment) { this.drawable = drawable; }
        public ImageSpan(Android.Content.Context context, int resourceId) { drawable = context.GetDrawable(resourceId); }
        public ImageSpan(Android.Content.Context context, Bitmap bitmap) { drawable = new Android.Graphics.Drawables.BitmapDrawable(context.Resources, bitmap); }
        public override Android.Graphics.Drawables.Drawable Drawable => drawable;
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color.ToArgb(); }
        public ForegroundColorSpan(int color) { ForegroundColor = color; }
        public int ForegroundColor { get; }
        public override void UpdateDrawState(TextPaint tp) => tp.Color = new Color(ForegroundColor);
    }

    public class BackgroundColorSpan : CharacterStyle
    {
        /// <summary>
        /// Without an UpdateDrawState override this span never sets a background color on the
        /// paint, unlike Android.
        /// </summary>
        public BackgroundColorSpan(Color color) { BackgroundColor = color.ToArgb(); }
        public BackgroundColorSpan(int color) { BackgroundColor = color; }
        public int BackgroundColor { get; }
    }

    public class StyleSpan : MetricAffectingSpan
    {
        /// <summary>
        /// No draw or measure state is changed, so the typeface style is never applied, unlike
        /// Android.
        /// </summary>
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
    }

    public class RelativeSizeSpan : MetricAffectingSpan
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
        public float SizeChange { get; }
        /// <summary>
        /// Only the draw state is scaled; Android's span also scales the text size when measuring.
        /// </summary>
        public override void UpdateDrawState(TextPaint tp) => tp.TextSize *= SizeChange;
    }

    public class AbsoluteSizeSpan : MetricAffectingSpan
    {
        /// <summary>
        /// No draw or measure state is changed, so the size is never applied, unlike Android.
        /// </summary>
        public AbsoluteSizeSpan(int size) { Size = size; }
        public AbsoluteSizeSpan(int size, bool dip) { Size = size; Dip = dip; }
        public int Size { get; }
        public bool Dip { get; }
    }

    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(Android.Views.View widget);
        public override void UpdateDrawState(TextPaint ds) { ds.Color = new Color(ds.LinkColor); ds.UnderlineText = true; }
    }

    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url) { URL = url; }
        public string URL { get; }
        public override void OnClick(Android.Views.View widget) =>
            widget.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(URL)));
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject
    {
        bool OnTouchEvent(Android.Widget.TextView widget, ISpannable text, Android.Views.MotionEvent e);
    }

    public interface ITransformationMethod : IJavaObject { }

    public class BaseMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public virtual bool CanSelectArbitrarily() => false;
        /// <summary>
        /// Always answers that the event was not handled; Android's base class handles scrolling
        /// events.
        /// </summary>
        public virtual bool OnTouchEvent(Android.Widget.TextView widget, ISpannable text, Android.Views.MotionEvent e) => false;
    }

    public class ScrollingMovementMethod : BaseMovementMethod
    {
        /// <summary>
        /// This instance does not scroll on touch, unlike Android's.
        /// </summary>
        public static IMovementMethod Instance { get; } = new ScrollingMovementMethod();
    }

    /// <summary>Cursor moves in editable text; each answers whether it moved.</summary>
    public class ArrowKeyMovementMethod : BaseMovementMethod
    {
        public static IMovementMethod Instance { get; } = new ArrowKeyMovementMethod();
        public virtual void Initialize(Android.Widget.TextView widget, ISpannable text) { }
        public virtual void OnTakeFocus(Android.Widget.TextView view, ISpannable text, Android.Views.FocusSearchDirection dir) { }
        protected virtual bool HandleMovementKey(Android.Widget.TextView widget, ISpannable buffer, Android.Views.Keycode keyCode, int movementMetaState, Android.Views.KeyEvent e) => keyCode switch
        {
            Android.Views.Keycode.DpadLeft => Left(widget, buffer),
            Android.Views.Keycode.DpadRight => Right(widget, buffer),
            Android.Views.Keycode.DpadUp => Up(widget, buffer),
            Android.Views.Keycode.DpadDown => Down(widget, buffer),
            _ => false,
        };
        protected virtual bool Left(Android.Widget.TextView widget, ISpannable buffer) => widget is Android.Widget.EditText e && e.SelectionStart > 0 && Move(e, e.SelectionStart - 1);
        protected virtual bool Right(Android.Widget.TextView widget, ISpannable buffer) => widget is Android.Widget.EditText e && e.SelectionEnd < e.Length() && Move(e, e.SelectionEnd + 1);
        /// <summary>
        /// Up jumps to offset 0 and Down to the end of the text, whereas Android moves by one line.
        /// </summary>
        protected virtual bool Up(Android.Widget.TextView widget, ISpannable buffer) => widget is Android.Widget.EditText e && e.SelectionStart > 0 && Move(e, 0);
        protected virtual bool Down(Android.Widget.TextView widget, ISpannable buffer) => widget is Android.Widget.EditText e && e.SelectionEnd < e.Length() && Move(e, e.Length());
        static bool Move(Android.Widget.EditText e, int to) { e.SetSelection(to); return true; }
    }

    /// <summary>A tap on a ClickableSpan runs its OnClick.</summary>
    public class LinkMovementMethod : ScrollingMovementMethod
    {
        public new static IMovementMethod Instance { get; } = new LinkMovementMethod();

        public override bool OnTouchEvent(Android.Widget.TextView widget, ISpannable buffer, Android.Views.MotionEvent e)
        {
            // Only the release of a tap is handled; Android also selects the link when the finger
            // goes down.
            if (e.Action != Android.Views.MotionEventActions.Up || widget.Layout == null) return false;
            int line = widget.Layout.GetLineForVertical((int)e.GetY() - widget.PaddingTop + widget.ScrollY);
            int off = widget.Layout.GetOffsetForHorizontal(line, e.GetX() - widget.PaddingLeft + widget.ScrollX);
            foreach (var o in buffer.GetSpans(off, off, null))
                if (o is Style.ClickableSpan c) { c.OnClick(widget); return true; }
            return false;
        }
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        /// <summary>
        /// This transformation method masks nothing, unlike Android's, which shows the characters
        /// as dots.
        /// </summary>
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }
}

namespace Android.Text.Util
{
    [Flags] public enum MatchOptions { WebUrls = 1, EmailAddresses = 2, PhoneNumbers = 4, MapAddresses = 8, All = 15 }

    /// <summary>Finds web addresses, e-mail addresses and phone numbers and marks them with URLSpans.</summary>
    public static class Linkify
    {
        /// <summary>
        /// MapAddresses has no pattern here, so that flag finds nothing, and these patterns are
        /// much simpler than Android's matchers.
        /// </summary>
        static readonly (MatchOptions Kind, string Pattern, string Scheme)[] patterns =
        {
            (MatchOptions.WebUrls, @"\bhttps?://[^\s<>""]+|\bwww\.[^\s<>""]+", "http://"),
            (MatchOptions.EmailAddresses, @"\b[\w.+-]+@[\w-]+(\.[\w-]+)+\b", "mailto:"),
            (MatchOptions.PhoneNumbers, @"\+?\d[\d\- ]{7,}\d", "tel:"),
        };

        public static bool AddLinks(ISpannable text, MatchOptions mask)
        {
            bool any = false;
            var s = text.ToString();
            foreach (var (kind, pattern, scheme) in patterns)
            {
                if ((mask & kind) == 0) continue;
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(s, pattern))
                {
                    var url = m.Value.Contains("://") || m.Value.StartsWith(scheme) ? m.Value : scheme + m.Value;
                    text.SetSpan(new Style.URLSpan(url), m.Index, m.Index + m.Length, SpanTypes.ExclusiveExclusive);
                    any = true;
                }
            }
            return any;
        }

        public static bool AddLinks(Android.Widget.TextView text, MatchOptions mask)
        {
            var s = new SpannableString(text.TextFormatted);
            if (!AddLinks(s, mask)) return false;
            text.SetText(s, Android.Widget.TextView.BufferType.Spannable);
            // A movement method is set only when none exists; Android also replaces one that is
            // not a LinkMovementMethod.
            text.MovementMethod ??= Method.LinkMovementMethod.Instance;
            return true;
        }

        public static void AddLinks(Android.Widget.TextView text, Java.Util.Regex.Pattern pattern, string scheme) => AddLinks(text, pattern, scheme, null, null);

        public static void AddLinks(Android.Widget.TextView text, Java.Util.Regex.Pattern pattern, string scheme, IMatchFilter matchFilter, ITransformFilter transformFilter)
        {
            var s = new SpannableString(text.TextFormatted);
            var m = pattern.Matcher(s.ToString());
            bool any = false;
            while (m.Find())
            {
                if (matchFilter != null && !matchFilter.AcceptMatch(s, m.Start(), m.End())) continue;
                var url = transformFilter != null ? transformFilter.TransformUrl(m, m.Group()) : m.Group();
                s.SetSpan(new Style.URLSpan((scheme ?? "") + url), m.Start(), m.End(), SpanTypes.ExclusiveExclusive);
                any = true;
            }
            if (!any) return;
            text.SetText(s, Android.Widget.TextView.BufferType.Spannable);
            text.MovementMethod ??= Method.LinkMovementMethod.Instance;
        }

        public interface IMatchFilter : IJavaObject { bool AcceptMatch(Java.Lang.ICharSequence s, int start, int end); }
        public interface ITransformFilter : IJavaObject { string TransformUrl(Java.Util.Regex.Matcher match, string url); }
    }
}

namespace Java.Lang
{
    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException() { }
        public IndexOutOfBoundsException(string message) : base(message) { }
    }
}

namespace Android.Text
{
    /// <summary>
    /// Reads HTML into spanned text: the text between tags is kept with whitespace runs collapsed
    /// and entities decoded; &lt;a href&gt; becomes a URLSpan, &lt;b&gt;/&lt;strong&gt; and
    /// &lt;i&gt;/&lt;em&gt; StyleSpans, &lt;br&gt; a line break and the end of &lt;p&gt;/&lt;div&gt;
    /// (ModeLegacy: two) line breaks. Other tags are dropped, their text kept.
    /// </summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var sb = new SpannableStringBuilder();
            var open = new List<(string Tag, int Start, string Href)>();
            // Spans are set once the text is complete, so later appends cannot stretch them.
            var spans = new List<(Java.Lang.Object Span, int Start, int End)>();
            source ??= "";
            int i = 0;
            while (i < source.Length)
            {
                int lt = source.IndexOf('<', i);
                int gt = lt < 0 ? -1 : source.IndexOf('>', lt);
                if (lt < 0 || gt < 0) lt = gt = source.Length;
                if (lt > i)
                {
                    var text = System.Text.RegularExpressions.Regex.Replace(source.Substring(i, lt - i), @"\s+", " ");
                    sb.Append(System.Net.WebUtility.HtmlDecode(text));
                }
                if (lt >= source.Length) break;
                var body = source.Substring(lt + 1, gt - lt - 1).Trim();
                i = gt + 1;
                bool closing = body.StartsWith("/");
                var name = System.Text.RegularExpressions.Regex.Match(body, @"^/?\s*([A-Za-z0-9]+)").Groups[1].Value.ToLowerInvariant();
                if (name == "br") { sb.Append("\n"); continue; }
                if (!closing && !body.EndsWith("/"))
                {
                    var href = System.Text.RegularExpressions.Regex.Match(body, "href\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s>]+))", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    open.Add((name, sb.Length(), href.Success ? System.Net.WebUtility.HtmlDecode(href.Groups[1].Value + href.Groups[2].Value + href.Groups[3].Value) : null));
                    continue;
                }
                if (!closing) continue;
                int at = open.FindLastIndex(x => x.Tag == name);
                if (at < 0) continue;
                var (tag, start, link) = open[at];
                open.RemoveAt(at);
                Java.Lang.Object span = tag switch
                {
                    "a" when link != null => new Style.URLSpan(link),
                    "b" or "strong" => new Style.StyleSpan(TypefaceStyle.Bold),
                    "i" or "em" => new Style.StyleSpan(TypefaceStyle.Italic),
                    _ => null,
                };
                if (span != null && sb.Length() > start) spans.Add((span, start, sb.Length()));
                if (tag is "p" or "div") sb.Append(flags == FromHtmlOptions.ModeLegacy ? "\n\n" : "\n");
            }
            // Block ends leave trailing line breaks after the last paragraph; Android trims them.
            int end = sb.Length();
            while (end > 0 && sb.CharAt(end - 1) == '\n') end--;
            sb.Delete(end, sb.Length());
            foreach (var (span, start, stop) in spans)
                if (start < end) sb.SetSpan(span, start, Math.Min(stop, end), SpanTypes.ExclusiveExclusive);
            return sb;
        }
    }
}
