// Stands in for the Android host: Android.Graphics.Drawables of Mono.Android. Drawables keep their
// bounds, tint, alpha, level and state; drawing is the canvas stand-in's.
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/Drawable", DoNotGenerateAcw = true)]
    public abstract class Drawable : Java.Lang.Object
    {
        protected Drawable() { }
        protected Drawable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Rect Bounds { get; set; } = new Rect();
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public virtual int MinimumWidth => Math.Max(0, IntrinsicWidth);
        public virtual int MinimumHeight => Math.Max(0, IntrinsicHeight);
        public virtual int Alpha { get; set; } = 255;
        public virtual ColorFilter ColorFilter { get; set; }
        public ColorStateList TintList { get; private set; }
        public PorterDuff.Mode TintMode { get; private set; } = PorterDuff.Mode.SrcIn;
        /// <summary>
        /// No member here changes Level, so it stays 0 and OnLevelChange is never called, unlike
        /// Android, where setLevel does both.
        /// </summary>
        public int Level { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public virtual int Opacity => -3;
        public int[] GetState() => state;
        int[] state = Array.Empty<int>();
        public ICallback Callback { get; set; }
        public virtual bool IsStateful => false;
        /// <summary>
        /// Android's base Drawable returns null here, while this stub returns a state that makes
        /// shallow copies of this drawable.
        /// </summary>
        public virtual ConstantState GetConstantState() => new CopyState(this);
        public int ChangingConfigurations { get; set; }

        public void SetBounds(int left, int top, int right, int bottom)
        {
            var old = Bounds;
            Bounds = new Rect(left, top, right, bottom);
            if (!Bounds.Equals(old)) OnBoundsChange(Bounds);
        }

        public void CopyBounds(Rect bounds) => bounds.Set(Bounds);
        public Rect CopyBounds() => new Rect(Bounds);
        protected virtual void OnBoundsChange(Rect bounds) { }
        public abstract void Draw(Canvas canvas);
        public virtual void SetAlpha(int alpha) => Alpha = alpha;
        public virtual void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => SetColorFilter(new PorterDuffColorFilter(color, mode));
        public void ClearColorFilter() => SetColorFilter(null);
        public virtual void SetTint(int tintColor) => SetTintList(ColorStateList.ValueOf(new Color(tintColor)));
        public virtual void SetTintList(ColorStateList tint) { TintList = tint; InvalidateSelf(); }
        public virtual void SetTintMode(PorterDuff.Mode tintMode) => TintMode = tintMode;
        protected virtual bool OnLevelChange(int level) => false;
        /// <summary>
        /// This stub compares the arrays by reference, so an equal new array still counts as a
        /// change, while Android compares their contents.
        /// </summary>
        public virtual bool SetState(int[] stateSet) { if (stateSet == state) return false; state = stateSet ?? Array.Empty<int>(); return OnStateChange(state); }
        protected virtual bool OnStateChange(int[] state) => false;
        public virtual bool SetVisible(bool visible, bool restart) { var c = IsVisible != visible; IsVisible = visible; return c; }
        public virtual Drawable Mutate() => this;
        public void InvalidateSelf() => Callback?.InvalidateDrawable(this);

        public static Drawable CreateFromStream(System.IO.Stream @is, string srcName)
        {
            var b = BitmapFactory.DecodeStream(@is);
            return b == null ? null : new BitmapDrawable(null, b);
        }

        public static Drawable CreateFromPath(string pathName)
        {
            var b = BitmapFactory.DecodeFile(pathName);
            return b == null ? null : new BitmapDrawable(null, b);
        }

        public interface ICallback : IJavaObject
        {
            void InvalidateDrawable(Drawable who);
            void ScheduleDrawable(Drawable who, Java.Lang.IRunnable what, long when);
            void UnscheduleDrawable(Drawable who, Java.Lang.IRunnable what);
        }

        public abstract class ConstantState : Java.Lang.Object
        {
            public abstract Drawable NewDrawable();
            public virtual Drawable NewDrawable(Resources res) => NewDrawable();
            public virtual int ChangingConfigurations => 0;
        }

        /// <summary>Makes drawables of the source's kind and settings, each with its own bounds, no callback and its own peer.</summary>
        sealed class CopyState : ConstantState
        {
            readonly Drawable source;
            internal CopyState(Drawable source) { this.source = source; }
            public override Drawable NewDrawable()
            {
                var d = (Drawable)source.MemberwiseClone();
                d.Bounds = new Rect();
                d.Callback = null;
                d.SetHandle(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                HandleTable.RegisterPeer(source.Handle, source);   // the copy's new handle let go of the source's
                return d;
            }
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
        /// <summary>
        /// The drawable's Alpha, ColorFilter and tint are ignored here, while Android applies them
        /// to the color when it draws.
        /// </summary>
        public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds, new Paint { Color = Color });
        public override int Opacity => Color.A == 255 ? -1 : Color.A == 0 ? -2 : -3;
    }

    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The Resources argument is ignored in this stub, while Android uses it to set the
        /// bitmap's target density.
        /// </summary>
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        public Paint Paint { get; } = new Paint();
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
        public Shader.TileMode TileModeX { get; set; }
        public Android.Views.GravityFlags Gravity { get; set; }
        public override void Draw(Canvas canvas) { if (Bitmap != null) canvas.DrawBitmap(Bitmap, null, Bounds, Paint); }
    }

    public class GradientDrawable : Drawable
    {
        public GradientDrawable() { }
        public GradientDrawable(Orientation orientation, int[] colors) { GradientOrientation = orientation; colorsArray = colors; }
        int[] colorsArray;
        public Orientation GradientOrientation { get; set; }
        public ShapeType Shape { get; private set; }
        public float CornerRadius { get; set; }
        public float[] CornerRadii { get; private set; }
        public ColorStateList ColorList { get; private set; }
        public int[] GetColors() => colorsArray;
        public void SetColors(int[] colors) => colorsArray = colors;
        public void SetColor(int argb) => ColorList = ColorStateList.ValueOf(new Color(argb));
        public void SetColor(ColorStateList colorStateList) => ColorList = colorStateList;
        public int StrokeWidth { get; private set; }
        public ColorStateList StrokeColor { get; private set; }
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = ColorStateList.ValueOf(color); }
        public void SetStroke(int width, ColorStateList colorStateList) { StrokeWidth = width; StrokeColor = colorStateList; }
        public void SetSize(int width, int height) { w = width; h = height; }
        int w = -1, h = -1;
        public override int IntrinsicWidth => w;
        public override int IntrinsicHeight => h;
        /// <summary>
        /// This stub fills only a plain rectangle in the default color, while Android also draws
        /// the gradient colors, shape, corner radii and stroke.
        /// </summary>
        public override void Draw(Canvas canvas) { if (ColorList != null) canvas.DrawRect(Bounds, new Paint { Color = new Color(ColorList.DefaultColor) }); }

        public enum Orientation { TopBottom, TrBl, RightLeft, BrTl, BottomTop, BlTr, LeftRight, TlBr }
    }

    public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }

    public class LayerDrawable : Drawable
    {
        readonly List<Drawable> layers;
        public LayerDrawable(Drawable[] layers) { this.layers = new List<Drawable>(layers ?? Array.Empty<Drawable>()); }
        public Drawable GetDrawable(int index) => layers[index];
        readonly Dictionary<int, int> ids = new();
        public void SetId(int index, int id) => ids[id] = index;
        public Drawable FindDrawableByLayerId(int id) => ids.TryGetValue(id, out var i) ? layers[i] : null;
        public bool SetDrawableByLayerId(int id, Drawable drawable) { if (!ids.TryGetValue(id, out var i)) return false; layers[i] = drawable; return true; }
        /// <summary>
        /// No layer gets this drawable's bounds in this stub, while Android sets each layer's
        /// bounds whenever the LayerDrawable's bounds change.
        /// </summary>
        public override void Draw(Canvas canvas) { foreach (var l in layers) l?.Draw(canvas); }
    }

    public class RippleDrawable : LayerDrawable
    {
        public RippleDrawable(ColorStateList color, Drawable content, Drawable mask) : base(content == null ? Array.Empty<Drawable>() : new[] { content }) { Color = color; Mask = mask; }
        public ColorStateList Color { get; private set; }
        public Drawable Mask { get; }
        public void SetColor(ColorStateList color) => Color = color;
    }

    public class StateListDrawable : Drawable
    {
        readonly List<(int[] States, Drawable Drawable)> states = new();
        public void AddState(int[] stateSet, Drawable drawable) => states.Add((stateSet, drawable));
        public override bool IsStateful => true;

        /// <summary>The first entry whose states are all in the current state set.</summary>
        public Drawable Current
        {
            get
            {
                var cur = GetState();
                foreach (var (set, d) in states)
                {
                    bool all = true;
                    foreach (var s in set) if (s > 0 ? Array.IndexOf(cur, s) < 0 : Array.IndexOf(cur, -s) >= 0) { all = false; break; }
                    if (all) return d;
                }
                return null;
            }
        }

        public override void Draw(Canvas canvas) { var d = Current; if (d != null) { d.Bounds = Bounds; d.Draw(canvas); } }
    }

    /// <summary>Draws its drawable in its own bounds less the insets.</summary>
    public class InsetDrawable : Drawable
    {
        readonly int left, top, right, bottom;
        public InsetDrawable(Drawable drawable, int inset) : this(drawable, inset, inset, inset, inset) { }
        public InsetDrawable(Drawable drawable, int insetLeft, int insetTop, int insetRight, int insetBottom) { Drawable = drawable; left = insetLeft; top = insetTop; right = insetRight; bottom = insetBottom; }
        /// <summary>
        /// IntrinsicWidth and IntrinsicHeight stay -1 here, while Android adds the insets to the
        /// inner drawable's own size.
        /// </summary>
        public Drawable Drawable { get; }
        protected override void OnBoundsChange(Rect bounds) => Drawable?.SetBounds(bounds.Left + left, bounds.Top + top, bounds.Right - right, bounds.Bottom - bottom);
        public override void Draw(Canvas canvas) => Drawable?.Draw(canvas);
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable() { }
        public ShapeDrawable(Shapes.Shape s) { Shape = s; }
        public Shapes.Shape Shape { get; set; }
        public Paint Paint { get; } = new Paint();
        public int IntrinsicWidthValue { get; set; } = -1;
        public int IntrinsicHeightValue { get; set; } = -1;
        public override int IntrinsicWidth => IntrinsicWidthValue;
        public override int IntrinsicHeight => IntrinsicHeightValue;
        /// <summary>
        /// The shape is never resized to Bounds or moved to their corner in this stub, so it draws
        /// at 0,0 with size 0 unless Resize is called, unlike Android.
        /// </summary>
        public override void Draw(Canvas canvas) => Shape?.Draw(canvas, Paint);
    }

    /// <summary>An image reference: a resource id, a bitmap or a file.</summary>
    public sealed class Icon : Java.Lang.Object
    {
        Icon() { }
        public int ResId { get; private set; }
        public Bitmap Bitmap { get; private set; }
        public static Icon CreateWithResource(Content.Context context, int resId) => new Icon { ResId = resId };
        public static Icon CreateWithResource(string resPackage, int resId) => new Icon { ResId = resId };
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
        public float Width { get; private set; }
        public float Height { get; private set; }
        public void Resize(float width, float height) { Width = width; Height = height; OnResize(width, height); }
        protected virtual void OnResize(float width, float height) { }
        public abstract void Draw(Canvas canvas, Paint paint);
    }

    public class RectShape : Shape
    {
        public override void Draw(Canvas canvas, Paint paint) => canvas.DrawRect(0, 0, Width, Height, paint);
    }

    public class OvalShape : RectShape
    {
        public override void Draw(Canvas canvas, Paint paint) => canvas.DrawOval(new RectF(0, 0, Width, Height), paint);
    }

    public class RoundRectShape : RectShape
    {
        public RoundRectShape(float[] outerRadii, RectF inset, float[] innerRadii) { OuterRadii = outerRadii; }
        public float[] OuterRadii { get; }
        /// <summary>
        /// The corners are drawn square here, and the radii, inset and inner radii are ignored,
        /// while Android draws a path with rounded corners.
        /// </summary>
        public override void Draw(Canvas canvas, Paint paint) => canvas.DrawRoundRect(new RectF(0, 0, Width, Height), 0, 0, paint);
    }
}
