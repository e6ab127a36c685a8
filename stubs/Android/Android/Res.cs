// Stands in for the Android host: Android.Content.Res of Mono.Android. Resource values (strings,
// dimensions, colours, integers, ...) are looked up by id in the host's resource table, which the
// resource loader fills from the app's Resources/ folder; an id not in it throws NotFoundException.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>The host's resource table: values by resource id, and names by id.</summary>
    public static class ResourceTable
    {
        public static readonly Dictionary<int, object> Values = new();
        public static readonly Dictionary<int, string> Names = new();
        /// <summary>Builds a drawable for a drawable resource id (set by the resource loader).</summary>
        public static Func<Context, int, Drawable> DrawableLoader { get; set; }
    }

    [Register("android/content/res/Resources", DoNotGenerateAcw = true)]
    public class Resources : Java.Lang.Object
    {
        public Resources(AssetManager assets, DisplayMetrics metrics, Configuration config)
        {
            Assets = assets; DisplayMetrics = metrics ?? new DisplayMetrics(); Configuration = config ?? new Configuration();
        }

        public static Resources System { get; } = new Resources(new AssetManager(), null, null);

        public AssetManager Assets { get; }
        public DisplayMetrics DisplayMetrics { get; }
        public Configuration Configuration { get; }
        internal Context Owner { get; set; }

        object Value(int id)
        {
            lock (ResourceTable.Values)
                if (ResourceTable.Values.TryGetValue(id, out var v)) return v;
            throw new NotFoundException($"Resource ID #0x{id:x}");
        }

        T Value<T>(int id) => Value(id) is T t ? t : throw new NotFoundException($"Resource ID #0x{id:x} type mismatch");

        public string GetString(int id) => Value(id) as string ?? throw new NotFoundException($"String resource ID #0x{id:x}");
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => Util.JavaFormat.Format(GetString(id), formatArgs);
        public string GetText(int id) => GetString(id);
        public Java.Lang.ICharSequence GetTextFormatted(int id) => new Java.Lang.String(GetString(id));
        public string[] GetStringArray(int id) => Value<string[]>(id);
        public int[] GetIntArray(int id) => Value<int[]>(id);

        /// <summary>Plural strings are stored as a dictionary by quantity word ("one", "other").</summary>
        public string GetQuantityString(int id, int quantity)
        {
            var v = Value(id);
            // The quantity word is chosen only as 1 to "one" and 0 to "zero" when that entry
            // exists, else "other". Android instead follows the locale's plural rules, so in
            // English it never picks "zero", and quantity 0 gives "other".
            if (v is IDictionary<string, string> d)
                return d.TryGetValue(quantity == 1 ? "one" : quantity == 0 && d.ContainsKey("zero") ? "zero" : "other", out var s) ? s : d.TryGetValue("other", out s) ? s : null;
            return v?.ToString();
        }

        public string GetQuantityString(int id, int quantity, params Java.Lang.Object[] formatArgs) => Util.JavaFormat.Format(GetQuantityString(id, quantity), formatArgs);

        /// <summary>Dimensions are stored as a TypedValue-style pair: value and unit.</summary>
        public float GetDimension(int id)
        {
            var v = Value(id);
            // A stored value that is not a Dimension is converted with Convert.ToSingle. Android
            // throws NotFoundException when the resource is not of dimension type.
            return v is Dimension d ? TypedValue.ApplyDimension(d.Unit, d.Value, DisplayMetrics) : Convert.ToSingle(v);
        }

        /// <summary>
        /// Here rounding is f + 0.5 cut toward zero, so -2.7 gives -2 and -0.3 gives 0. Android
        /// rounds negatives away from zero, giving -3, and turns a small negative into -1.
        /// </summary>
        public int GetDimensionPixelSize(int id) { var f = GetDimension(id); var r = (int)(f + 0.5f); return r == 0 && f > 0 ? 1 : r; }
        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);
        public int GetInteger(int id) => Convert.ToInt32(Value(id));
        public bool GetBoolean(int id) => Convert.ToBoolean(Value(id));
        public float GetFloat(int id) => Value<float>(id);
        /// <summary>
        /// pbase is ignored and the stored number is always scaled by base. Android scales "%p"
        /// fractions by pbase.
        /// </summary>
        public float GetFraction(int id, int @base, int pbase) => Convert.ToSingle(Value(id)) * @base;

        public Color GetColor(int id) => GetColor(id, null);
        public Color GetColor(int id, Theme theme) => Value(id) switch
        {
            Color c => c,
            int i => new Color(i),
            ColorStateList l => new Color(l.DefaultColor),
            string s => Color.ParseColor(s),
            _ => throw new NotFoundException($"Resource ID #0x{id:x} is not a colour"),
        };

        public ColorStateList GetColorStateList(int id) => GetColorStateList(id, null);
        public ColorStateList GetColorStateList(int id, Theme theme) => Value(id) is ColorStateList l ? l : ColorStateList.ValueOf(GetColor(id));

        public Drawable GetDrawable(int id) => GetDrawable(id, null);
        public Drawable GetDrawable(int id, Theme theme)
        {
            var d = ResourceTable.DrawableLoader?.Invoke(Owner, id);
            if (d != null) return d;
            lock (ResourceTable.Values)
                if (ResourceTable.Values.TryGetValue(id, out var v))
                    return v switch { Color c => new ColorDrawable(c), int i => new ColorDrawable(new Color(i)), _ => null };
            throw new NotFoundException($"Resource ID #0x{id:x}");
        }

        public string GetResourceName(int id) { lock (ResourceTable.Names) return ResourceTable.Names.TryGetValue(id, out var n) ? n : throw new NotFoundException($"Resource ID #0x{id:x}"); }

        /// <summary>
        /// defPackage is ignored, and a name matches by suffix. The first matching entry wins, so
        /// with a null defType "title" also matches "string/subtitle". Android needs the exact
        /// "type/name".
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            lock (ResourceTable.Names)
                foreach (var kv in ResourceTable.Names)
                    if (kv.Value.EndsWith((defType == null ? "" : defType + "/") + name, StringComparison.Ordinal)) return kv.Key;
            return 0;
        }

        public Theme NewTheme() => new Theme(this);

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string name) : base(name) { }
        }

        /// <summary>A theme: attribute id to value (resource id or direct value).</summary>
        public sealed class Theme : Java.Lang.Object
        {
            internal Theme(Resources resources) { Resources = resources; }
            public Resources Resources { get; }
            public readonly Dictionary<int, object> Attributes = new();
            public int StyleId { get; private set; }

            public void ApplyStyle(int resId, bool force)
            {
                StyleId = resId;
                lock (ResourceTable.Values)
                    if (ResourceTable.Values.TryGetValue(resId, out var v) && v is IDictionary<int, object> style)
                        foreach (var kv in style)
                            if (force || !Attributes.ContainsKey(kv.Key)) Attributes[kv.Key] = kv.Value;
            }

            public void SetTo(Theme other) { Attributes.Clear(); foreach (var kv in other.Attributes) Attributes[kv.Key] = kv.Value; StyleId = other.StyleId; }

            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                if (!Attributes.TryGetValue(resid, out var v)) return false;
                outValue.Set(v, resolveRefs);
                return true;
            }

            public TypedArray ObtainStyledAttributes(int[] attrs)
            {
                var values = new object[attrs.Length];
                for (int i = 0; i < attrs.Length; i++) Attributes.TryGetValue(attrs[i], out values[i]);
                return new TypedArray(Resources, values);
            }

            public TypedArray ObtainStyledAttributes(int resId, int[] attrs)
            {
                // Only the style's own attributes are seen, since it is applied to a fresh empty
                // theme. Android falls back to this theme's attributes for any the style does not
                // set.
                var t = new Theme(Resources); t.ApplyStyle(resId, true);
                return t.ObtainStyledAttributes(attrs);
            }

            /// <summary>
            /// The attribute set, defStyleAttr and defStyleRes are all ignored, so values come only
            /// from the theme. Android reads the XML attributes first, then the default style.
            /// </summary>
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => ObtainStyledAttributes(attrs);
        }
    }

    /// <summary>A dimension as written in resources: a number and its unit.</summary>
    public readonly struct Dimension
    {
        public Dimension(float value, ComplexUnitType unit) { Value = value; Unit = unit; }
        public float Value { get; }
        public ComplexUnitType Unit { get; }
    }

    /// <summary>Values fetched for a list of attributes; entries may be resource ids or direct values.</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly Resources resources;
        readonly object[] values;
        internal TypedArray(Resources resources, object[] values) { this.resources = resources; this.values = values ?? Array.Empty<object>(); }

        public int Length() => values.Length;
        public bool HasValue(int index) => index < values.Length && values[index] != null;
        object At(int i) => i < values.Length ? values[i] : null;
        public string GetString(int index) => At(index) is ResourceReference r ? resources.GetString(r.Id) : At(index)?.ToString();
        public string GetText(int index) => GetString(index);
        public bool GetBoolean(int index, bool defValue) => At(index) is ResourceReference r ? resources.GetBoolean(r.Id) : At(index) is bool b ? b : defValue;
        public int GetInt(int index, int defValue) => At(index) is ResourceReference r ? resources.GetInteger(r.Id) : At(index) is int i ? i : defValue;
        public int GetInteger(int index, int defValue) => GetInt(index, defValue);
        public float GetFloat(int index, float defValue) => At(index) is float f ? f : defValue;
        public int GetColor(int index, int defValue) => At(index) switch { ResourceReference r => resources.GetColor(r.Id), Color c => c, int i => i, _ => defValue };
        public ColorStateList GetColorStateList(int index) => At(index) switch { ResourceReference r => resources.GetColorStateList(r.Id), Color c => ColorStateList.ValueOf(c), _ => null };
        public float GetDimension(int index, float defValue) => At(index) switch { ResourceReference r => resources.GetDimension(r.Id), Dimension d => TypedValue.ApplyDimension(d.Unit, d.Value, resources.DisplayMetrics), _ => defValue };
        /// <summary>
        /// A plain rounding is used here, without the Resources rule that turns a small positive
        /// size into 1. Android's TypedArray follows the same rule as Resources.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => HasValue(index) ? (int)(GetDimension(index, defValue) + 0.5f) : defValue;
        public int GetDimensionPixelOffset(int index, int defValue) => HasValue(index) ? (int)GetDimension(index, defValue) : defValue;
        public Drawable GetDrawable(int index) => At(index) switch { ResourceReference r => resources.GetDrawable(r.Id), Color c => new ColorDrawable(c), _ => null };
        /// <summary>
        /// This does nothing. Android returns the array to a pool, and later use of it throws.
        /// </summary>
        public void Recycle() { }
    }

    /// <summary>A value that names another resource.</summary>
    public readonly struct ResourceReference
    {
        public ResourceReference(int id) { Id = id; }
        public int Id { get; }
    }

    public class ColorStateList : Java.Lang.Object
    {
        readonly int[][] states;
        readonly int[] colors;

        public ColorStateList(int[][] states, int[] colors) { this.states = states; this.colors = colors; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { Array.Empty<int>() }, new[] { color.ToArgb() });
        /// <summary>
        /// This takes the last colour. Android takes the last entry whose state set is empty, or
        /// the first colour when no entry has an empty set.
        /// </summary>
        public int DefaultColor => colors.Length > 0 ? colors[^1] : 0;
        /// <summary>
        /// This counts entries. Android calls a list stateful when its first entry has a non-empty
        /// state set, so a single entry with a state is stateful there.
        /// </summary>
        public bool IsStateful => states.Length > 1;

        public int GetColorForState(int[] stateSet, Color defaultColor)
        {
            for (int i = 0; i < states.Length; i++)
            {
                bool all = true;
                foreach (var s in states[i]) if (s > 0 ? Array.IndexOf(stateSet ?? Array.Empty<int>(), s) < 0 : Array.IndexOf(stateSet ?? Array.Empty<int>(), -s) >= 0) { all = false; break; }
                if (all) return colors[i];
            }
            return defaultColor;
        }

        public ColorStateList WithAlpha(int alpha) => new ColorStateList(states, Array.ConvertAll(colors, c => (c & 0x00FFFFFF) | (alpha << 24)));
    }

    public sealed class AssetManager : Java.Lang.Object
    {
        /// <summary>The app's assets folder on the host.</summary>
        public static string HostAssetsDirectory { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");
        public System.IO.Stream Open(string fileName) => System.IO.File.OpenRead(System.IO.Path.Combine(HostAssetsDirectory, fileName));
        public string[] List(string path)
        {
            var dir = System.IO.Path.Combine(HostAssetsDirectory, path ?? "");
            return System.IO.Directory.Exists(dir) ? Array.ConvertAll(System.IO.Directory.GetFileSystemEntries(dir), System.IO.Path.GetFileName) : Array.Empty<string>();
        }
    }

    [Flags]
    public enum UiMode { TypeNormal = 1, NightNo = 16, NightYes = 32, NightMask = 48, NightUndefined = 0 }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { if (o != null) { UiMode = o.UiMode; Orientation = o.Orientation; FontScale = o.FontScale; ScreenWidthDp = o.ScreenWidthDp; ScreenHeightDp = o.ScreenHeightDp; SmallestScreenWidthDp = o.SmallestScreenWidthDp; DensityDpi = o.DensityDpi; Locale = o.Locale; } }
        /// <summary>
        /// These defaults describe a portrait phone in day mode. A new Android Configuration has
        /// these fields undefined (zero), apart from FontScale 1.
        /// </summary>
        public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public float FontScale { get; set; } = 1;
        public int ScreenWidthDp { get; set; } = 360;
        public int ScreenHeightDp { get; set; } = 640;
        public int SmallestScreenWidthDp { get; set; } = 360;
        public int DensityDpi { get; set; } = 480;
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
        public Android.OS.LocaleList Locales => new Android.OS.LocaleList(Locale);
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class TypedValue : Java.Lang.Object
    {
        public const int TypeNull = 0, TypeReference = 1, TypeAttribute = 2, TypeString = 3, TypeFloat = 4, TypeDimension = 5, TypeIntDec = 16, TypeIntColorArgb8 = 28, TypeFirstColorInt = 28, TypeLastColorInt = 31;

        public int ResourceId;
        public int Data;
        public DataType Type;
        public string String;
        public float Float;
        public Android.Content.Res.Dimension? DimensionValue;

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Px => value,
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => 0,
        };

        public float GetDimension(DisplayMetrics metrics) => DimensionValue is { } d ? ApplyDimension(d.Unit, d.Value, metrics) : Float;

        internal void Set(object v, bool resolveRefs)
        {
            ResourceId = 0; String = null; DimensionValue = null;
            switch (v)
            {
                case Android.Content.Res.ResourceReference r:
                    ResourceId = r.Id; Type = DataType.Reference; Data = r.Id;
                    if (resolveRefs)
                        lock (Android.Content.Res.ResourceTable.Values)
                            if (Android.Content.Res.ResourceTable.Values.TryGetValue(r.Id, out var inner) && inner is not Android.Content.Res.ResourceReference)
                            { Set(inner, false); ResourceId = r.Id; }
                    break;
                case Android.Graphics.Color c: Type = DataType.IntColorArgb8; Data = c.ToArgb(); break;
                case int i: Type = DataType.IntDec; Data = i; break;
                case bool b: Type = DataType.IntBoolean; Data = b ? -1 : 0; break;
                case float f: Type = DataType.Float; Float = f; break;
                case Android.Content.Res.Dimension d: Type = DataType.Dimension; DimensionValue = d; break;
                case string s: Type = DataType.String; String = s; break;
                default: Type = DataType.Null; break;
            }
        }
    }

    public enum DataType { Null = 0, Reference = 1, Attribute = 2, String = 3, Float = 4, Dimension = 5, Fraction = 6, IntDec = 16, IntHex = 17, IntBoolean = 18, IntColorArgb8 = 28, IntColorRgb8 = 29, IntColorArgb4 = 30, IntColorRgb4 = 31 }

    public class DisplayMetrics : Java.Lang.Object
    {
        // a phone's screen: 1080x1920 pixels at density 3 (xxhdpi)
        public float Density = 3;
        public DisplayMetricsDensity DensityDpi = DisplayMetricsDensity.Xxhigh;
        public float ScaledDensity = 3;
        public int WidthPixels = 1080;
        public int HeightPixels = 1920;
        public float Xdpi = 480;
        public float Ydpi = 480;
        public void SetTo(DisplayMetrics o) { Density = o.Density; DensityDpi = o.DensityDpi; ScaledDensity = o.ScaledDensity; WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Xdpi = o.Xdpi; Ydpi = o.Ydpi; }
    }

    public enum DisplayMetricsDensity { Low = 120, Medium = 160, Default = 160, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }

    /// <summary>Java-style format strings (%s, %d, %1$s, %%) over .NET values.</summary>
    public static class JavaFormat
    {
        public static string Format(string format, params object[] args)
        {
            // With no arguments, only "%%" is replaced, and "%n" and other specifiers stay as
            // written. Java's String.format turns "%n" into a line separator and throws on a
            // specifier that lacks an argument.
            if (format == null || args == null || args.Length == 0) return format?.Replace("%%", "%");
            var sb = new System.Text.StringBuilder();
            int next = 0;
            for (int i = 0; i < format.Length; i++)
            {
                char ch = format[i];
                if (ch != '%' || i + 1 >= format.Length) { sb.Append(ch); continue; }
                int j = i + 1;
                if (format[j] == '%') { sb.Append('%'); i = j; continue; }
                if (format[j] == 'n') { sb.Append('\n'); i = j; continue; }
                int argIndex = -1, start = j;
                while (j < format.Length && char.IsDigit(format[j])) j++;
                if (j < format.Length && format[j] == '$' && j > start) { argIndex = int.Parse(format.AsSpan(start, j - start)) - 1; j++; }
                else j = start;
                int specStart = j;
                while (j < format.Length && "-#+ 0,(.0123456789".IndexOf(format[j]) >= 0) j++;
                if (j >= format.Length) { sb.Append(format, i, format.Length - i); break; }
                var flags = format.Substring(specStart, j - specStart);
                char conv = format[j];
                // A missing argument becomes null, so "%s" prints "null" and "%d" prints 0 through
                // Convert.ToInt64. Java throws MissingFormatArgumentException instead.
                var arg = argIndex >= 0 ? (argIndex < args.Length ? args[argIndex] : null) : (next < args.Length ? args[next++] : null);
                if (arg is Java.Lang.Number n) arg = n.Value;
                int dot = flags.IndexOf('.');
                string text = char.ToLowerInvariant(conv) switch
                {
                    'd' => flags.Contains(',') ? Convert.ToInt64(arg).ToString("N0", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToInt64(arg).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    'f' => Convert.ToDouble(arg).ToString("F" + (dot >= 0 ? flags.Substring(dot + 1) : "6"), System.Globalization.CultureInfo.InvariantCulture),
                    'x' => Convert.ToInt64(arg).ToString("x"),
                    _ => arg?.ToString() ?? "null",
                };
                var widthText = (dot >= 0 ? flags.Substring(0, dot) : flags).TrimStart('-', '#', '+', ' ', ',', '(');
                if (widthText.Length > 0 && int.TryParse(widthText, out var width))
                    text = flags.StartsWith("-") ? text.PadRight(width) : text.PadLeft(width, widthText.StartsWith("0") && conv != 's' ? '0' : ' ');
                sb.Append(char.IsUpper(conv) ? text.ToUpperInvariant() : text);
                i = j;
            }
            return sb.ToString();
        }
    }
}
