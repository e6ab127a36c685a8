// Stands in for the Android host: Android.Widget of Mono.Android. Widgets keep their state
// (text, checked, selection, ...) and their listeners, and measure and lay out as Android's do in
// plain form (text by the paint's fixed advance, images by their drawable); nothing is drawn.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    [Register("android/widget/FrameLayout", DoNotGenerateAcw = true)]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }
}

namespace Android.Widget
{
    using System.Collections.Generic;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Text;
    using Android.Content.Res;

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    [Register("android/widget/TextView", DoNotGenerateAcw = true)]
    public class TextView : View
    {
        Java.Lang.ICharSequence text = new Java.Lang.String("");
        readonly List<ITextWatcher> watchers = new();
        IInputFilter[] filters = System.Array.Empty<IInputFilter>();
        Drawable[] compound = new Drawable[4];

        public TextView(Context context) : base(context) { }
        public TextView(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public PaintFlags PaintFlags { get => Paint.Flags; set => Paint.Flags = value; }
        /// <summary>
        /// Only the top padding here. Android's total top padding also counts a top compound
        /// drawable with its padding and the offset that vertical gravity gives the text.
        /// </summary>
        public int TotalPaddingTop => PaddingTop;
        /// <summary>
        /// Likewise only the bottom padding, where Android adds a bottom compound drawable and the
        /// gravity offset.
        /// </summary>
        public int TotalPaddingBottom => PaddingBottom;
        public int TotalPaddingLeft => PaddingLeft + (compound[0] != null ? compound[0].Bounds.Width() + CompoundDrawablePadding : 0);
        public bool AllCaps { get; private set; }
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
        public string Error { get; private set; }
        public void SetError(string error) => Error = error;
        public void SetError(string error, Drawable icon) => Error = error;
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public virtual string Text { get => text.ToString(); set => SetText(new Java.Lang.String(value ?? ""), BufferType.Normal); }
        public virtual Java.Lang.ICharSequence TextFormatted { get => text; set => SetText(value, BufferType.Normal); }
        public void SetText(string value, BufferType type) => SetText(new Java.Lang.String(value ?? ""), type);
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetText(char[] value, int start, int len) => Text = new string(value, start, len);

        /// <summary>Sets the text through the input filters, telling watchers before and after.</summary>
        public virtual void SetText(Java.Lang.ICharSequence value, BufferType type)
        {
            value ??= new Java.Lang.String("");
            var old = text;
            foreach (var w in watchers.ToArray()) w.BeforeTextChanged(old, 0, old.Length(), value.Length());
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length(), value.Length()));
            text = type == BufferType.Editable || this is EditText ? (value as IEditable ?? new SpannableStringBuilder(value)) : type == BufferType.Spannable ? (value as ISpannable ?? new SpannableString(value)) : value;
            layout = null;
            foreach (var w in watchers.ToArray()) w.OnTextChanged(text, 0, old.Length(), text.Length());
            TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length(), text.Length()));
            if (text is IEditable e) { foreach (var w in watchers.ToArray()) w.AfterTextChanged(e); AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(e)); }
            RequestLayout();
        }

        /// <summary>
        /// The text is rebuilt from its string with a Normal buffer, so any spans are lost. A
        /// TextView's buffer also does not become editable, as Android's append makes it; on an
        /// EditText, SetText still keeps it editable.
        /// </summary>
        public void Append(string value) => SetText(new Java.Lang.String(Text + value), BufferType.Normal);
        public int Length() => text.Length();
        /// <summary>
        /// The filters are only kept, and SetText never runs text through them here. Android's
        /// TextView passes new text through each filter in turn, so a length or character filter
        /// has no effect in this stub.
        /// </summary>
        public void SetFilters(IInputFilter[] value) => filters = value ?? System.Array.Empty<IInputFilter>();

        public virtual string Hint { get => HintFormatted?.ToString(); set => HintFormatted = value == null ? null : new Java.Lang.String(value); }
        public virtual Java.Lang.ICharSequence HintFormatted { get; set; }
        public ColorStateList TextColors { get; private set; } = ColorStateList.ValueOf(Color.Black);
        public int CurrentTextColor => TextColors.DefaultColor;
        public Color HighlightColor { get; private set; }
        public void SetHighlightColor(Color color) => HighlightColor = color;
        public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);
        public void SetTextColor(ColorStateList colors) => TextColors = colors;
        public ColorStateList HintTextColors { get; private set; }
        public void SetHintTextColor(Color color) => HintTextColors = ColorStateList.ValueOf(color);
        public void SetHintTextColor(ColorStateList colors) => HintTextColors = colors;
        public ColorStateList LinkTextColors { get; private set; }
        public TextPaint Paint { get; } = new TextPaint { TextSize = 14 * 3 };
        public float TextSize { get => Paint.TextSize; set => SetTextSize(Util.ComplexUnitType.Sp, value); }
        public void SetTextSize(Util.ComplexUnitType unit, float size) { Paint.TextSize = Util.TypedValue.ApplyDimension(unit, size, Resources?.DisplayMetrics ?? new Util.DisplayMetrics()); layout = null; RequestLayout(); }
        public Typeface Typeface { get => Paint.Typeface; set => Paint.Typeface = value; }
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Paint.Typeface = Typeface.Create(tf, style);
        public void SetTypeface(Typeface tf) => Paint.Typeface = tf;
        public int TextAppearance { get; private set; }
        /// <summary>
        /// Only the resource id is kept. Unlike Android, the appearance's text color, size and
        /// typeface are not applied.
        /// </summary>
        public void SetTextAppearance(int resId) => TextAppearance = resId;
        public void SetTextAppearance(Context context, int resId) => TextAppearance = resId;
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public int MaxLines { get; set; } = int.MaxValue;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public int MinLines { get; set; }
        public int MaxWidth { get; set; } = int.MaxValue;
        public int MaxEms { get; set; }
        public void SetSingleLine() => SetSingleLine(true);
        /// <summary>
        /// Turning single line off leaves MaxLines at 1 here, while Android resets the maximum to
        /// unlimited. Android's single line mode also turns on horizontal scrolling, which this
        /// stub leaves unset.
        /// </summary>
        public void SetSingleLine(bool singleLine) { IsSingleLine = singleLine; if (singleLine) MaxLines = 1; }
        public bool IsSingleLine { get; private set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public void SetEllipsize(TextUtils.TruncateAt where) => Ellipsize = where;
        public float LineSpacingExtra { get; private set; }
        public float LineSpacingMultiplier { get; private set; } = 1;
        public void SetLineSpacing(float add, float mult) { LineSpacingExtra = add; LineSpacingMultiplier = mult; layout = null; }
        public int LineHeight => (int)MathF.Round(Paint.FontSpacing * LineSpacingMultiplier + LineSpacingExtra);
        public bool IncludeFontPadding { get; set; } = true;
        public Text.Method.IMovementMethod MovementMethod { get; set; }
        public bool LinksClickable { get; set; } = true;
        public bool TextIsSelectable { get; private set; }
        public void SetTextIsSelectable(bool selectable) => TextIsSelectable = selectable;
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public Views.InputMethods.ImeAction ImeOptions { get; set; }
        public bool CursorVisible { get; set; } = true;
        public bool HorizontallyScrolling { get; private set; }
        public int CompoundDrawablePadding { get; set; }
        public ColorStateList CompoundDrawableTintList { get; set; }
        public Drawable[] GetCompoundDrawables() => (Drawable[])compound.Clone();
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) => compound = new[] { left, top, right, bottom };
        public void SetCompoundDrawablesRelative(Drawable start, Drawable top, Drawable end, Drawable bottom) => compound = new[] { start, top, end, bottom };
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => SetCompoundDrawables(WithBounds(left), WithBounds(top), WithBounds(right), WithBounds(bottom));
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom) => SetCompoundDrawablesRelative(WithBounds(start), WithBounds(top), WithBounds(end), WithBounds(bottom));
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) => SetCompoundDrawablesWithIntrinsicBounds(D(left), D(top), D(right), D(bottom));
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom) => SetCompoundDrawablesRelativeWithIntrinsicBounds(D(start), D(top), D(end), D(bottom));
        Drawable D(int id) => id == 0 ? null : Context.GetDrawable(id);
        static Drawable WithBounds(Drawable d) { d?.SetBounds(0, 0, Math.Max(0, d.IntrinsicWidth), Math.Max(0, d.IntrinsicHeight)); return d; }

        Layout layout;
        /// <summary>The text laid out in the view's inner width (made once the view has a width).</summary>
        public Layout Layout => layout ??= Width <= 0 ? null : new StaticLayout(text, Paint, Math.Max(0, Width - PaddingLeft - PaddingRight), Android.Text.Layout.Alignment.AlignNormal, LineSpacingMultiplier, LineSpacingExtra, IncludeFontPadding);
        public int LineCount => Layout?.LineCount ?? 0;
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh) { layout = null; base.OnSizeChanged(w, h, oldw, oldh); }

        /// <summary>As wide as its longest line (or the spec), as tall as its lines at that width, within the padding and compound drawables.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var shown = text.Length() > 0 ? text : HintFormatted ?? text;
            int side = TotalPaddingLeft + PaddingRight + (compound[2] != null ? compound[2].Bounds.Width() + CompoundDrawablePadding : 0);
            int upDown = PaddingTop + PaddingBottom + (compound[1]?.Bounds.Height() ?? 0) + (compound[3]?.Bounds.Height() ?? 0);
            float longest = 0;
            foreach (var line in shown.ToString().Split('\n')) longest = Math.Max(longest, Paint.MeasureText(line));
            int w = ResolveSize(Math.Max((int)MathF.Ceiling(longest) + side, MinimumWidth), widthMeasureSpec);
            int lines = Math.Clamp(new StaticLayout(shown, Paint, Math.Max(1, w - side), Android.Text.Layout.Alignment.AlignNormal, 1, 0, true).LineCount, Math.Max(1, MinLines), Math.Max(1, MaxLines));
            int content = Math.Max(lines * LineHeight, Math.Max(compound[0]?.Bounds.Height() ?? 0, compound[2]?.Bounds.Height() ?? 0));
            SetMeasuredDimension(w, ResolveSize(Math.Max(content + upDown, MinimumHeight), heightMeasureSpec));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (MovementMethod != null && text is ISpannable s && MovementMethod.OnTouchEvent(this, s, e)) return true;
            return base.OnTouchEvent(e);
        }

        /// <summary>An editor action (IME "done", "go", ...) the host runner delivers.</summary>
        public void OnEditorAction(Views.InputMethods.ImeAction actionCode)
        {
            var a = new EditorActionEventArgs(false, actionCode, null);
            EditorAction?.Invoke(this, a);
            if (!a.Handled && actionCode == Views.InputMethods.ImeAction.Next) FocusSearch(FocusSearchDirection.Forward)?.RequestFocus();
        }

        /// <summary>
        /// Always null here, where Android's View searches the hierarchy for the next focusable
        /// view. So an IME Next action passed to OnEditorAction moves focus nowhere in this stub.
        /// </summary>
        public View FocusSearch(FocusSearchDirection direction) => null;

        public enum BufferType { Normal, Spannable, Editable }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    [Register("android/widget/EditText", DoNotGenerateAcw = true)]
    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = FocusableInTouchMode = true; }
        public EditText(Context context, Util.IAttributeSet attrs) : base(context, attrs) { Focusable = FocusableInTouchMode = true; }
        public EditText(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = FocusableInTouchMode = true; }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public void SetSelection(int index) => SetSelection(index, index);
        public void SetSelection(int start, int stop)
        {
            // Only a negative start or a stop past the length throws here. Android also throws
            // when the start lies past the length or the stop is negative, since each end is set
            // as its own span.
            if (start < 0 || stop > Length()) throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({start} ... {stop}) ends beyond length {Length()}");
            SelectionStart = start; SelectionEnd = stop;
        }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        protected AutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("android/widget/Button", DoNotGenerateAcw = true)]
    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = Focusable = true; }
        public Button(Context context, Util.IAttributeSet attrs) : base(context, attrs) { Clickable = Focusable = true; }
        public Button(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = Focusable = true; }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class CompoundButton : Button, ICheckable
    {
        bool isChecked, broadcasting;
        IOnCheckedChangeListener listener;
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public Drawable ButtonDrawable { get; private set; }
        public ColorStateList ButtonTintList { get; set; }
        public void SetButtonDrawable(Drawable drawable) => ButtonDrawable = drawable;
        public void SetButtonDrawable(int resId) => ButtonDrawable = resId == 0 ? null : Context.GetDrawable(resId);

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                if (broadcasting) return;
                broadcasting = true;
                listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                broadcasting = false;
            }
        }

        public virtual void Toggle() => Checked = !Checked;
        public override bool PerformClick() { Toggle(); return base.PerformClick(); }

        public interface IOnCheckedChangeListener : IJavaObject { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public interface ICheckable : IJavaObject { bool Checked { get; set; } void Toggle(); }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override void Toggle() { if (!Checked) base.Toggle(); }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        protected Switch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ColorStateList ThumbTintList { get; set; }
        public ColorStateList TrackTintList { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ImageView(Context context, Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable { get; private set; }
        public int ImageResource { get; private set; }
        public ColorStateList ImageTintList { get; set; }
        public PorterDuff.Mode ImageTintMode { get; set; }
        public void SetScaleType(ScaleType type) => scaleType = type;
        ScaleType scaleType = ScaleType.FitCenter;
        /// <summary>
        /// Kept but never read by OnMeasure, which always takes the drawable's own size. Android's
        /// ImageView with adjusted bounds changes one side to keep the drawable's aspect ratio.
        /// </summary>
        public bool AdjustViewBounds { get; set; }
        public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;
        public int ImageAlpha { get; set; } = 255;
        public Matrix ImageMatrix { get; set; } = new Matrix();
        public ColorFilter ColorFilter { get; private set; }
        public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; ImageResource = 0; RequestLayout(); }
        public virtual void SetImageResource(int resId) { Drawable = resId == 0 ? null : Context.GetDrawable(resId); ImageResource = resId; RequestLayout(); }
        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));
        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;
        public void SetImageAlpha(int alpha) => ImageAlpha = alpha;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void SetColorFilter(Color color) => SetColorFilter(color, PorterDuff.Mode.SrcAtop);
        public void ClearColorFilter() => ColorFilter = null;

        /// <summary>As large as its drawable, within the padding.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            => SetMeasuredDimension(ResolveSize(Math.Max(Math.Max(0, Drawable?.IntrinsicWidth ?? 0) + PaddingLeft + PaddingRight, MinimumWidth), widthMeasureSpec),
                ResolveSize(Math.Max(Math.Max(0, Drawable?.IntrinsicHeight ?? 0) + PaddingTop + PaddingBottom, MinimumHeight), heightMeasureSpec));

        /// <summary>
        /// Only five of Android's eight scale types exist here; FitXy, FitStart and FitEnd are
        /// missing.
        /// </summary>
        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType(string name) { Name = name; }
            public string Name { get; }
            public static ScaleType Center { get; } = new ScaleType("CENTER");
            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
            public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");
            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
            public static ScaleType Matrix { get; } = new ScaleType("MATRIX");
            public override string ToString() => Name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = Focusable = true; }
        public ImageButton(Context context, Util.IAttributeSet attrs) : base(context, attrs) { Clickable = Focusable = true; }
        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(Context context, Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public const int Horizontal = 0, Vertical = 1;
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public ShowDividers ShowDividers { get; set; }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
            => new LayoutParams(Orientation == Orientation.Vertical ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        /// <summary>Children one after another along the orientation; weighted children share what is left of an exact size.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec, crossSpec = vertical ? widthMeasureSpec : heightMeasureSpec;
            int mainPad = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight, crossPad = vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;
            bool exact = MeasureSpec.GetMode(mainSpec) == MeasureSpecMode.Exactly;
            var shown = new List<View>();
            for (int i = 0; i < ChildCount; i++) if (GetChildAt(i).Visibility != ViewStates.Gone) shown.Add(GetChildAt(i));
            (int Main, int Cross, int MainDim, int CrossDim, float Weight) Of(View c)
            {
                var m = Margins(c); var lp = c.LayoutParameters ?? GenerateDefaultLayoutParams();
                return vertical ? (m.Top + m.Bottom, m.Left + m.Right, lp.Height, lp.Width, (lp as LayoutParams)?.Weight ?? 0)
                    : (m.Left + m.Right, m.Top + m.Bottom, lp.Width, lp.Height, (lp as LayoutParams)?.Weight ?? 0);
            }
            void Measure(View c, int ms, int cs) => c.Measure(vertical ? cs : ms, vertical ? ms : cs);
            int MainOf(View c) => vertical ? c.MeasuredHeight : c.MeasuredWidth;
            float totalWeight = 0;
            foreach (var c in shown) totalWeight += Of(c).Weight;
            int used = 0;
            foreach (var c in shown)
            {
                var o = Of(c);
                if (o.Weight > 0 && o.MainDim == 0 && exact) { used += o.Main; continue; }
                int dim = o.Weight > 0 && o.MainDim == 0 ? ViewGroup.LayoutParams.WrapContent : o.MainDim;
                Measure(c, GetChildMeasureSpec(mainSpec, mainPad + o.Main + (totalWeight == 0 ? used : 0), dim), GetChildMeasureSpec(crossSpec, crossPad + o.Cross, o.CrossDim));
                used += MainOf(c) + o.Main;
            }
            int main = ResolveSize(Math.Max(used + mainPad, vertical ? MinimumHeight : MinimumWidth), mainSpec);
            int left = main - mainPad - used;
            if (totalWeight > 0 && left != 0)
                foreach (var c in shown)
                {
                    var o = Of(c);
                    if (o.Weight <= 0) continue;
                    int share = (int)(o.Weight * left / totalWeight);
                    left -= share; totalWeight -= o.Weight;
                    int size = Math.Max(0, (o.MainDim == 0 && exact ? 0 : MainOf(c)) + share);
                    Measure(c, MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly), GetChildMeasureSpec(crossSpec, crossPad + o.Cross, o.CrossDim));
                }
            int cross = 0;
            foreach (var c in shown) cross = Math.Max(cross, (vertical ? c.MeasuredWidth : c.MeasuredHeight) + Of(c).Cross);
            cross = ResolveSize(Math.Max(cross + crossPad, vertical ? MinimumWidth : MinimumHeight), crossSpec);
            // children that match a group not given its cross size get the size it took
            if (MeasureSpec.GetMode(crossSpec) != MeasureSpecMode.Exactly)
                foreach (var c in shown)
                    if (Of(c).CrossDim == ViewGroup.LayoutParams.MatchParent)
                        Measure(c, MeasureSpec.MakeMeasureSpec(MainOf(c), MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(Math.Max(0, cross - crossPad - Of(c).Cross), MeasureSpecMode.Exactly));
            SetMeasuredDimension(vertical ? cross : main, vertical ? main : cross);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int total = 0;
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is View c && c.Visibility != ViewStates.Gone) { var m = Margins(c); total += vertical ? c.MeasuredHeight + m.Top + m.Bottom : c.MeasuredWidth + m.Left + m.Right; }
            int pos = vertical ? Place(Gravity & GravityFlags.VerticalGravityMask, GravityFlags.CenterVertical, GravityFlags.Bottom, PaddingTop, b - t - PaddingBottom, total)
                : Place(Gravity & GravityFlags.HorizontalGravityMask, GravityFlags.CenterHorizontal, GravityFlags.Right, PaddingLeft, r - l - PaddingRight, total);
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone) continue;
                var m = Margins(c);
                var g = c.LayoutParameters is LayoutParams lp && (int)lp.Gravity != -1 ? lp.Gravity : Gravity;
                if (vertical)
                {
                    int x = Place(g & GravityFlags.HorizontalGravityMask, GravityFlags.CenterHorizontal, GravityFlags.Right, PaddingLeft + m.Left, r - l - PaddingRight - m.Right, c.MeasuredWidth);
                    c.Layout(x, pos + m.Top, x + c.MeasuredWidth, pos + m.Top + c.MeasuredHeight);
                    pos += m.Top + c.MeasuredHeight + m.Bottom;
                }
                else
                {
                    int y = Place(g & GravityFlags.VerticalGravityMask, GravityFlags.CenterVertical, GravityFlags.Bottom, PaddingTop + m.Top, b - t - PaddingBottom - m.Bottom, c.MeasuredHeight);
                    c.Layout(pos + m.Left, y, pos + m.Left + c.MeasuredWidth, y + c.MeasuredHeight);
                    pos += m.Left + c.MeasuredWidth + m.Right;
                }
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    [Flags] public enum ShowDividers { None = 0, Beginning = 1, Middle = 2, End = 4 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public new class LayoutParams : MarginLayoutParams
        {
            /// <summary>
            /// The rules are only stored. Nothing in this class reads them, and RelativeLayout adds
            /// no measuring or layout to ViewGroup's, whereas Android's places each child by its
            /// rules.
            /// </summary>
            readonly Dictionary<LayoutRules, int> rules = new();
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public void AddRule(LayoutRules verb) => rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => rules[verb] = subject;
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8,
        AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14,
        CenterVertical = 15, StartOf = 16, EndOf = 17, AlignStart = 18, AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21,
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ScrollView(Context context, Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;
        /// <summary>
        /// Jumps straight to the position, where Android's ScrollView animates there unless smooth
        /// scrolling is turned off.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
        public bool FullScroll(FocusSearchDirection direction) { ScrollTo(0, direction == FocusSearchDirection.Down ? Math.Max(0, (GetChildAt(0)?.Height ?? 0) - Height) : 0); return true; }
        public override bool CanScrollVertically(int direction) => direction < 0 ? ScrollY > 0 : ScrollY < Math.Max(0, (GetChildAt(0)?.Height ?? 0) - Height);
        protected override void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
            => Scrolling.MeasureChild(this, child, parentWidthMeasureSpec, widthUsed, parentHeightMeasureSpec, heightUsed, true);
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { base.OnMeasure(widthMeasureSpec, heightMeasureSpec); Scrolling.FillViewport(this, FillViewport, heightMeasureSpec, true); }
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { base.OnLayout(changed, l, t, r, b); ScrollTo(ScrollX, ScrollY); }
        /// <summary>As Android's: the scroll stays within the child (none before it is laid out).</summary>
        public override void ScrollTo(int x, int y) { var (cx, cy) = Scrolling.Clamp(this, x, y); base.ScrollTo(cx, cy); }
    }

    /// <summary>What the scroll views share: the child measured unbounded along the scroll, the viewport filled, the scroll kept within the child.</summary>
    static class Scrolling
    {
        public static void MeasureChild(ViewGroup parent, View child, int widthSpec, int widthUsed, int heightSpec, int heightUsed, bool vertical)
        {
            var lp = child.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            var m = ViewGroup.Margins(child);
            var free = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            child.Measure(vertical ? ViewGroup.GetChildMeasureSpec(widthSpec, parent.PaddingLeft + parent.PaddingRight + m.Left + m.Right + widthUsed, lp.Width) : free,
                vertical ? free : ViewGroup.GetChildMeasureSpec(heightSpec, parent.PaddingTop + parent.PaddingBottom + m.Top + m.Bottom + heightUsed, lp.Height));
        }

        public static void FillViewport(ViewGroup parent, bool fill, int spec, bool vertical)
        {
            var child = parent.GetChildAt(0);
            if (!fill || child == null || View.MeasureSpec.GetMode(spec) == MeasureSpecMode.Unspecified) return;
            int viewport = vertical ? parent.MeasuredHeight - parent.PaddingTop - parent.PaddingBottom : parent.MeasuredWidth - parent.PaddingLeft - parent.PaddingRight;
            if ((vertical ? child.MeasuredHeight : child.MeasuredWidth) >= viewport) return;
            var exact = View.MeasureSpec.MakeMeasureSpec(viewport, MeasureSpecMode.Exactly);
            child.Measure(vertical ? View.MeasureSpec.MakeMeasureSpec(child.MeasuredWidth, MeasureSpecMode.Exactly) : exact, vertical ? exact : View.MeasureSpec.MakeMeasureSpec(child.MeasuredHeight, MeasureSpecMode.Exactly));
        }

        public static (int X, int Y) Clamp(ViewGroup v, int x, int y)
        {
            var c = v.GetChildAt(0);
            if (c == null) return (x, y);
            static int One(int n, int viewport, int content) => viewport >= content || n < 0 ? 0 : viewport + n > content ? content - viewport : n;
            return (One(x, v.Width - v.PaddingLeft - v.PaddingRight, c.Width), One(y, v.Height - v.PaddingTop - v.PaddingBottom, c.Height));
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public HorizontalScrollView(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Jumps at once, where Android animates. Unlike ScrollView here, this class has no
        /// ScrollTo override, so its scroll is not kept within its child as Android's
        /// HorizontalScrollView keeps it.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        protected override void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
            => Scrolling.MeasureChild(this, child, parentWidthMeasureSpec, widthUsed, parentHeightMeasureSpec, heightUsed, false);
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        int progress;
        /// <summary>
        /// Setting Max or Min here leaves Progress as it was, even outside the new range. Android's
        /// ProgressBar pulls the progress back within it.
        /// </summary>
        public virtual int Max { get; set; } = 100;
        public virtual int Min { get; set; }
        public virtual int Progress { get => progress; set => SetProgress(value, false); }
        public virtual void SetProgress(int value, bool animate) { value = Math.Clamp(value, Min, Max); if (value == progress) return; progress = value; OnProgressRefresh(value, false); }
        internal virtual void OnProgressRefresh(int value, bool fromUser) { }
        public ColorStateList ProgressTintList { get; set; }
        public ColorStateList ProgressBackgroundTintList { get; set; }
        public ColorStateList IndeterminateTintList { get; set; }
        public PorterDuff.Mode IndeterminateTintMode { get; set; }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { }
        protected AbsSeekBar(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ColorStateList ThumbTintList { get; set; }
    }

    public class SeekBar : AbsSeekBar
    {
        IOnSeekBarChangeListener listener;
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        internal override void OnProgressRefresh(int value, bool fromUser)
        {
            listener?.OnProgressChanged(this, value, fromUser);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));
        }

        /// <summary>A drag by the user, as the host runner delivers it.</summary>
        public void UserSetProgress(int value)
        {
            listener?.OnStartTrackingTouch(this); StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            value = Math.Clamp(value, Min, Max);
            // The change reaches OnProgressRefresh through SetProgress, which always passes
            // fromUser as false, so listeners see a drag as not from the user. Android reports a
            // drag's changes with fromUser true.
            if (value != Progress) { base.SetProgress(value, false); }
            listener?.OnStopTrackingTouch(this); StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; } public int Progress { get; } public bool FromUser { get; }
        }
        public class StartTrackingTouchEventArgs : EventArgs { public StartTrackingTouchEventArgs(SeekBar s) { SeekBar = s; } public SeekBar SeekBar { get; } }
        public class StopTrackingTouchEventArgs : EventArgs { public StopTrackingTouchEventArgs(SeekBar s) { SeekBar = s; } public SeekBar SeekBar { get; } }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        protected RadioGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        /// <summary>
        /// Only Check sets this id. Checking a child button directly leaves the id and the other
        /// buttons unchanged, whereas Android's RadioGroup listens to its buttons, unchecks the
        /// rest and reports the new id.
        /// </summary>
        public int CheckedRadioButtonId { get; private set; } = -1;
        public void Check(int id)
        {
            if (id == CheckedRadioButtonId) return;
            for (int i = 0; i < ChildCount; i++) if (GetChildAt(i) is RadioButton r) r.Checked = r.Id == id;
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }
        public void ClearCheck() => Check(-1);
        public class CheckedChangeEventArgs : EventArgs { public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; } public int CheckedId { get; } }
    }

    /// <summary>
    /// Rows are stacked as in a plain vertical LinearLayout. Cells are not aligned into columns
    /// across rows, nor stretched or shrunk, as they are in Android's TableLayout.
    /// </summary>
    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { Orientation = Orientation.Vertical; }
        public TableLayout(Context context, Util.IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }
        protected TableLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }
        public TableRow(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        protected TableRow(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class GridLayout : ViewGroup
    {
        public GridLayout(Context context) : base(context) { }
        public GridLayout(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// GridLayout here has no measuring or layout beyond ViewGroup's. So ColumnCount and the
        /// row and column specs place nothing, unlike Android's, which arranges children in cells.
        /// </summary>
        public int ColumnCount { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams() : base(WrapContent, WrapContent) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Spec rowSpec, Spec columnSpec) : base(WrapContent, WrapContent) { RowSpec = rowSpec; ColumnSpec = columnSpec; }
            public Spec RowSpec { get; set; }
            public Spec ColumnSpec { get; set; }
            public void SetGravity(GravityFlags gravity) => Gravity = gravity;
            public GravityFlags Gravity { get; set; }
        }

        public sealed class Spec : Java.Lang.Object
        {
            internal Spec(int start, int size, float weight) { Start = start; Size = size; Weight = weight; }
            public int Start { get; }
            public int Size { get; }
            public float Weight { get; }
        }

        public static Spec InvokeSpec(int start) => new Spec(start, 1, 0);
        public static Spec InvokeSpec(int start, int size) => new Spec(start, size, 0);
        public static Spec InvokeSpec(int start, float weight) => new Spec(start, 1, weight);
        public static Spec InvokeSpec(int start, int size, float weight) => new Spec(start, size, weight);
    }

    public class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// The adapter is only kept and no item views are made from it. Android's ListView fills
        /// itself with the views its adapter supplies.
        /// </summary>
        public IListAdapter Adapter { get; set; }
        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
    }

    public interface IListAdapter : IJavaObject { int Count { get; } }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<DateChangedEventArgs> DateChanged;
        public int Year { get; private set; } = DateTime.Today.Year;
        public int Month { get; private set; } = DateTime.Today.Month - 1;
        public int DayOfMonth { get; private set; } = DateTime.Today.Day;
        public DateTime DateTime { get => new DateTime(Year, Month + 1, DayOfMonth); set => UpdateDate(value.Year, value.Month - 1, value.Day); }
        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year; Month = month; DayOfMonth = dayOfMonth;
            DateChanged?.Invoke(this, new DateChangedEventArgs(year, month, dayOfMonth));
        }
        /// <summary>
        /// The listener argument is dropped, and the date fields are set without firing
        /// DateChanged. Android's init registers that listener for later date changes.
        /// </summary>
        public void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener) { Year = year; Month = monthOfYear; DayOfMonth = dayOfMonth; }
        public interface IOnDateChangedListener : IJavaObject { void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth); }
        public class DateChangedEventArgs : EventArgs
        {
            public DateChangedEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
            public int Year { get; } public int MonthOfYear { get; } public int DayOfMonth { get; }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    /// <summary>A toast is recorded (the last shown is kept), not displayed.</summary>
    public class Toast : Java.Lang.Object
    {
        public static Toast LastShown { get; private set; }
        public Toast(Context context) { Context = context; }
        public Context Context { get; }
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { Text = text, Duration = duration };
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);
        public void SetText(string s) => Text = s;
        public void SetText(int resId) => Text = Context.GetString(resId);
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show() => LastShown = this;
        public void Cancel() { if (LastShown == this) LastShown = null; }
    }

    /// <summary>A popup window: content view, size and listeners; showing attaches its content.</summary>
    public class PopupWindow : Java.Lang.Object
    {
        IOnDismissListener dismissListener;
        public PopupWindow() { }
        public PopupWindow(Context context) { }
        public PopupWindow(View contentView) { ContentView = contentView; }
        public PopupWindow(View contentView, int width, int height) : this(contentView, width, height, false) { }
        public PopupWindow(View contentView, int width, int height, bool focusable) { ContentView = contentView; Width = width; Height = height; Focusable = focusable; }
        public PopupWindow(int width, int height) { Width = width; Height = height; }

        public event EventHandler DismissEvent;
        public event EventHandler<View.TouchEventArgs> TouchIntercepted;
        public View ContentView { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Focusable { get; set; }
        public Drawable BackgroundDrawable { get; set; }
        public void SetBackgroundDrawable(Drawable background) => BackgroundDrawable = background;
        public float Elevation { get; set; }
        public int AnimationStyle { get; set; }
        public bool IsShowing { get; private set; }
        public View Anchor { get; private set; }
        public void SetOnDismissListener(IOnDismissListener l) => dismissListener = l;

        void Show(View anchor)
        {
            if (IsShowing) return;
            Anchor = anchor; IsShowing = true;
            ContentView?.DispatchAttachedToWindow(true);
        }

        public void ShowAsDropDown(View anchor) => Show(anchor);
        /// <summary>
        /// The offsets and gravity are ignored and only the anchor is kept, while Android positions
        /// the window by them.
        /// </summary>
        public void ShowAsDropDown(View anchor, int xoff, int yoff) => Show(anchor);
        public void ShowAsDropDown(View anchor, int xoff, int yoff, GravityFlags gravity) => Show(anchor);
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => Show(parent);
        public void Update() { }
        public void Update(int width, int height) { Width = width; Height = height; }
        public void Update(View anchor, int width, int height) { Anchor = anchor; Width = width; Height = height; }
        public void Update(View anchor, int xoff, int yoff, int width, int height) { Anchor = anchor; Width = width; Height = height; }
        public void Update(int x, int y, int width, int height) { Width = width; Height = height; }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            ContentView?.DispatchAttachedToWindow(false);
            dismissListener?.OnDismiss();
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public interface IOnDismissListener : IJavaObject { void OnDismiss(); }
    }

    /// <summary>Remote views: a layout id and the recorded operations on its views.</summary>
    public class RemoteViews : Java.Lang.Object, Android.OS.IParcelable
    {
        public RemoteViews(string packageName, int layoutId) { Package = packageName; LayoutId = layoutId; }
        public string Package { get; }
        public int LayoutId { get; }
        public readonly List<(string Method, int ViewId, object Value)> Actions = new();

        void Add(string method, int viewId, object value) => Actions.Add((method, viewId, value));
        public void SetTextViewText(int viewId, string text) => Add("setText", viewId, text);
        public void SetTextViewText(int viewId, Java.Lang.ICharSequence text) => Add("setText", viewId, text?.ToString());
        public void SetTextColor(int viewId, Color color) => Add("setTextColor", viewId, color);
        /// <summary>Records the size with its unit (a ComplexUnitType value).</summary>
        public void SetTextViewTextSize(int viewId, int units, float size) => Add("setTextSize", viewId, (Unit: (Util.ComplexUnitType)units, Size: size));
        public void SetImageViewResource(int viewId, int srcId) => Add("setImageResource", viewId, srcId);
        public void SetImageViewBitmap(int viewId, Bitmap bitmap) => Add("setImageBitmap", viewId, bitmap);
        public void SetViewVisibility(int viewId, ViewStates visibility) => Add("setVisibility", viewId, visibility);
        public void SetOnClickPendingIntent(int viewId, App.PendingIntent pendingIntent) => Add("setOnClickPendingIntent", viewId, pendingIntent);
        public void SetOnClickFillInIntent(int viewId, Intent fillInIntent) => Add("setOnClickFillInIntent", viewId, fillInIntent);
        public void SetPendingIntentTemplate(int viewId, App.PendingIntent pendingIntentTemplate) => Add("setPendingIntentTemplate", viewId, pendingIntentTemplate);
        public void SetRemoteAdapter(int viewId, Intent intent) => Add("setRemoteAdapter", viewId, intent);
        public void SetEmptyView(int viewId, int emptyViewId) => Add("setEmptyView", viewId, emptyViewId);
        public void SetInt(int viewId, string methodName, int value) => Add(methodName, viewId, value);
        public void AddView(int viewId, RemoteViews nestedView) => Add("addView", viewId, nestedView);
        public void RemoveAllViews(int viewId) => Add("removeAllViews", viewId, null);
        public void SetContentDescription(int viewId, string contentDescription) => Add("setContentDescription", viewId, contentDescription);
        public void SetScrollPosition(int viewId, int position) => Add("smoothScrollToPosition", viewId, position);
    }

    public abstract class RemoteViewsService : App.Service
    {
        public abstract IRemoteViewsFactory OnGetViewFactory(Intent intent);
        /// <summary>
        /// Returns a plain Binder and never calls OnGetViewFactory. Android's RemoteViewsService
        /// hands back a binder that serves the factory's views.
        /// </summary>
        public override Android.OS.IBinder OnBind(Intent intent) => new Android.OS.Binder();

        public interface IRemoteViewsFactory : IJavaObject
        {
            void OnCreate();
            void OnDataSetChanged();
            void OnDestroy();
            int Count { get; }
            RemoteViews GetViewAt(int position);
            RemoteViews LoadingView { get; }
            int ViewTypeCount { get; }
            long GetItemId(int position);
            bool HasStableIds { get; }
        }
    }
}
