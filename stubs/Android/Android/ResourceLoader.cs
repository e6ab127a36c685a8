// Stands in for the Android host: the resource loader and layout inflater of the Android runtime.
// It reads the app's Resources/ folder (copied next to the app) and its generated Resource class:
// names and values go into the resource table, layouts are inflated into views, menus into items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Path = System.IO.Path;
using Color = Android.Graphics.Color;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Runtime
{
    public static class HostResources
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, int> ids = new();   // "type/name" -> id
        static string directory;

        /// <summary>Loads the app's resources: resourceClass is the generated Resource class,
        /// resourcesDirectory the folder holding layout/, values/, menu/, drawable/.</summary>
        public static void Load(Type resourceClass, string resourcesDirectory)
        {
            directory = resourcesDirectory;
            foreach (var nested in resourceClass.GetNestedTypes())
            {
                var type = TypeDirectory(nested.Name);
                if (type == null) continue;
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (f.FieldType != typeof(int)) continue;
                    var id = (int)f.GetValue(null);
                    ids[type + "/" + f.Name] = id;
                    lock (ResourceTable.Names) ResourceTable.Names[id] = type + "/" + f.Name;
                }
            }
            // the framework colours the app's resources name
            Put(Android.Resource.Color.Transparent, Color.Transparent);
            Put(Android.Resource.Color.White, Color.White);
            Put(Android.Resource.Color.Black, Color.Black);
            Put(Android.Resource.Color.DarkerGray, Color.ParseColor("#FFAAAAAA"));
            // and the framework drawables it names, blank as missing art is
            Put(Android.Resource.Drawable.IcDialogInfo, Color.Transparent);
            var values = Path.Combine(resourcesDirectory, "values");
            if (Directory.Exists(values))
                foreach (var file in Directory.GetFiles(values, "*.xml"))
                    LoadValues(XDocument.Load(file));
            ResourceTable.DrawableLoader = LoadDrawable;
            LayoutInflater.Factory = (inflater, layout, root, attach) => Inflate(inflater.Context, layout, root, attach);
            MenuInflater.Factory = InflateMenu;
        }

        static string TypeDirectory(string className) => className switch
        {
            "Animation" => "anim", "Animator" => "animator", "Array" => "array", "Attribute" => "attr", "Boolean" => "bool", "Color" => "color",
            "Dimension" => "dimen", "Drawable" => "drawable", "Font" => "font", "Fraction" => "fraction", "Id" => "id", "Integer" => "integer",
            "Interpolator" => "interpolator", "Layout" => "layout", "Menu" => "menu", "Mipmap" => "mipmap", "Plurals" => "plurals", "Raw" => "raw",
            "String" => "string", "Style" => "style", "Transition" => "transition", "Xml" => "xml", _ => null,
        };

        static int Id(string type, string name) => ids.TryGetValue(type + "/" + name.Replace('.', '_'), out var id) ? id : 0;

        /// <summary>"@type/name", "@+id/name" or "@android:type/name" to a resource id (0 when unknown).</summary>
        public static int Reference(string value)
        {
            if (string.IsNullOrEmpty(value) || value[0] != '@') return 0;
            var s = value.TrimStart('@', '+');
            bool framework = s.StartsWith("android:", StringComparison.Ordinal);
            if (framework) s = s.Substring(8);
            var slash = s.IndexOf('/');
            if (slash < 0) return 0;
            string type = s.Substring(0, slash), name = s.Substring(slash + 1);
            if (!framework) return Id(type, name);
            var cls = typeof(Android.Resource).GetNestedType(type switch { "id" => "Id", "attr" => "Attribute", "color" => "Color", "anim" => "Animation", _ => "-" });
            var field = cls?.GetFields().FirstOrDefault(f => string.Equals(f.Name, name.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
            return field == null ? 0 : (int)field.GetValue(null);
        }

        static void Put(int id, object value) { if (id != 0) lock (ResourceTable.Values) ResourceTable.Values[id] = value; }

        static void LoadValues(XDocument doc)
        {
            foreach (var e in doc.Root.Elements())
            {
                var name = (string)e.Attribute("name");
                if (name == null) continue;
                switch (e.Name.LocalName)
                {
                    case "string": Put(Id("string", name), UnescapeString(e.Value)); break;
                    case "color": Put(Id("color", name), ParseValue(e.Value.Trim())); break;
                    case "dimen": Put(Id("dimen", name), ParseValue(e.Value.Trim())); break;
                    case "integer": Put(Id("integer", name), int.Parse(e.Value.Trim(), CultureInfo.InvariantCulture)); break;
                    case "bool": Put(Id("bool", name), bool.Parse(e.Value.Trim())); break;
                    case "string-array": Put(Id("array", name), e.Elements("item").Select(i => UnescapeString(i.Value)).ToArray()); break;
                    case "integer-array": Put(Id("array", name), e.Elements("item").Select(i => int.Parse(i.Value.Trim(), CultureInfo.InvariantCulture)).ToArray()); break;
                    case "item" when (string)e.Attribute("type") is string type && type != "id":
                        var value = type == "string" ? UnescapeString(e.Value) : ParseValue(e.Value.Trim());
                        Put(Id(type, name), (string)e.Attribute("format") == "float" && value is int n ? (float)n : value);
                        break;
                    case "plurals": Put(Id("plurals", name), e.Elements("item").ToDictionary(i => (string)i.Attribute("quantity"), i => UnescapeString(i.Value))); break;
                    case "style":
                        var style = new Dictionary<int, object>();
                        // a dotted name without a parent attribute inherits the style its prefix names
                        var parent = (string)e.Attribute("parent") ?? (name.Contains('.') ? name.Substring(0, name.LastIndexOf('.')) : null);
                        if (parent != null && !parent.StartsWith("@android:", StringComparison.Ordinal)
                            && ResourceTable.Values.TryGetValue(Reference(parent.StartsWith("@") ? parent : "@style/" + parent), out var p) && p is IDictionary<int, object> inherited)
                            foreach (var kv in inherited) style[kv.Key] = kv.Value;
                        foreach (var item in e.Elements("item"))
                        {
                            var attr = (string)item.Attribute("name");
                            var attrId = attr.StartsWith("android:", StringComparison.Ordinal) ? Reference("@android:attr/" + attr.Substring(8)) : Id("attr", attr);
                            if (attrId != 0) style[attrId] = ParseValue(item.Value.Trim());
                        }
                        Put(Id("style", name), style);
                        break;
                }
            }
        }

        static string UnescapeString(string s) => s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");

        /// <summary>A value as written in a resource: colour, dimension, reference, number or text.</summary>
        static object ParseValue(string v)
        {
            if (v.StartsWith("#")) { try { return Color.ParseColor(v.Length == 4 || v.Length == 5 ? ExpandShortColor(v) : v); } catch (FormatException) { return v; } }
            if (v == "@android:color/transparent") return Color.Transparent;
            if (v.StartsWith("@")) { var id = Reference(v); return id == 0 ? null : new ResourceReference(id); }
            foreach (var (suffix, unit) in new[] { ("dip", ComplexUnitType.Dip), ("dp", ComplexUnitType.Dip), ("sp", ComplexUnitType.Sp), ("px", ComplexUnitType.Px), ("pt", ComplexUnitType.Pt), ("mm", ComplexUnitType.Mm), ("in", ComplexUnitType.In) })
                if (v.EndsWith(suffix, StringComparison.Ordinal) && float.TryParse(v.Substring(0, v.Length - suffix.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
                    return new Dimension(f, unit);
            if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
            if (float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var r)) return r;
            if (bool.TryParse(v, out var b)) return b;
            return v;
        }

        static string ExpandShortColor(string v) => "#" + string.Concat(v.Substring(1).Select(c => new string(c, 2)));

        static string FileFor(string folder, int id)
        {
            if (directory == null) return null;
            string name;
            lock (ResourceTable.Names) if (!ResourceTable.Names.TryGetValue(id, out name)) return null;
            var entry = name.Substring(name.IndexOf('/') + 1);
            foreach (var dir in Directory.Exists(directory) ? Directory.GetDirectories(directory, folder + "*") : Array.Empty<string>())
                foreach (var f in Directory.GetFiles(dir, entry + ".*"))
                    return f;
            return null;
        }

        /// <summary>A PNG drawable is loaded; an animation list gives its frames, a layer list its layers (with their ids); another XML drawable gives its solid colour (a blank placeholder otherwise), a shape with a size that size.</summary>
        static Drawable LoadDrawable(Context context, int id)
        {
            var file = FileFor("drawable", id) ?? FileFor("mipmap", id);
            if (file == null) return null;
            if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                return Drawable.CreateFromPath(file) ?? new ColorDrawable(Color.Transparent);
            try
            {
                var xml = XDocument.Load(file);
                if (xml.Root?.Name.LocalName == "animation-list")
                {
                    var animation = new AnimationDrawable { OneShot = (string)xml.Root.Attribute(AndroidNs + "oneshot") == "true" };
                    foreach (var item in xml.Root.Elements("item"))
                        animation.AddFrame(LoadDrawable(context, Reference(A(item, "drawable"))) ?? new ColorDrawable(Color.Transparent),
                            int.TryParse(A(item, "duration"), out var ms) ? ms : 0);
                    return animation;
                }
                if (xml.Root?.Name.LocalName == "layer-list")
                {
                    var items = xml.Root.Elements("item").ToList();
                    var layers = new LayerDrawable(items.Select(i => LoadDrawable(context, Reference(A(i, "drawable"))) ?? new ColorDrawable(Color.Transparent)).ToArray());
                    for (int i = 0; i < items.Count; i++)
                        if (Reference(A(items[i], "id")) is int layerId && layerId != 0) layers.SetId(i, layerId);
                    return layers;
                }
                var solid = xml.Descendants("solid").FirstOrDefault();
                var color = (string)solid?.Attribute(AndroidNs + "color");
                var fill = color != null && ParseValue(color) is Color c ? c : Color.Transparent;
                // a shape with a <size> has that intrinsic size, as Android's GradientDrawable has
                if (xml.Root?.Name.LocalName == "shape" && xml.Root.Element("size") is XElement size)
                {
                    var shape = new GradientDrawable();
                    shape.SetColor(fill.ToArgb());
                    shape.SetSize(Pixels(context, A(size, "width")), Pixels(context, A(size, "height")));
                    return shape;
                }
                return new ColorDrawable(fill);
            }
            catch (System.Xml.XmlException) { return new ColorDrawable(Color.Transparent); }
        }

        /// <summary>Builds the views of a layout resource; with attachToRoot they are added to root.</summary>
        public static View Inflate(Context context, int layout, ViewGroup root, bool attachToRoot)
        {
            var file = FileFor("layout", layout) ?? throw new InflateException($"Layout #0x{layout:x} has no file");
            var top = XDocument.Load(file).Root;
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                foreach (var c in top.Elements()) AddChild(context, root, c);
                return root;
            }
            var view = Build(context, top, root);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        static void AddChild(Context context, ViewGroup parent, XElement e)
        {
            if (e.Name.LocalName == "include")
            {
                var id = Reference((string)e.Attribute("layout"));
                // The include tag's own android:id and layout_* attributes are ignored here.
                // Android applies them to the included layout's root view.
                if (id != 0) Inflate(context, id, parent, true);
                return;
            }
            if (e.Name.LocalName == "requestFocus") { parent.RequestFocus(); return; }
            parent.AddView(Build(context, e, parent));
        }

        static View Build(Context context, XElement e, ViewGroup parent)
        {
            var type = ViewType(e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName)
                ?? throw new InflateException($"Binary XML: Error inflating class {e.Name.LocalName}");
            var attrs = new XmlAttributeSet(e);
            // When no (Context, IAttributeSet) constructor exists, this falls back to a (Context)
            // constructor. Android's inflater uses only the two-argument constructor and throws
            // InflateException without it.
            var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) is ConstructorInfo c2
                ? c2.Invoke(new object[] { context, attrs })
                : type.GetConstructor(new[] { typeof(Context) })?.Invoke(new object[] { context })
                  ?? throw new InflateException($"Binary XML: {type.FullName} has no (Context) constructor"));
            Apply(context, view, e, parent);
            if (view is ViewGroup g)
                foreach (var c in e.Elements()) AddChild(context, g, c);
            var finish = typeof(View).GetMethod("OnFinishInflate", BindingFlags.Instance | BindingFlags.NonPublic);
            finish?.Invoke(view, null);
            return view;
        }

        static readonly string[] shortNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        static Type ViewType(string name)
        {
            if (name == null) return null;
            var candidates = name.Contains('.') ? new[] { name } : shortNamespaces.Select(n => n + name).ToArray();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var n in candidates)
                    if (asm.GetType(n) is Type t && typeof(View).IsAssignableFrom(t)) return t;
            return null;
        }

        static string A(XElement e, string name) => (string)e.Attribute(AndroidNs + name);

        static int Size(Context context, string v) => v switch
        {
            null => ViewGroup.LayoutParams.WrapContent,
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            _ => Pixels(context, v),
        };

        static int Pixels(Context context, string v) => ParseValue(v) switch
        {
            Dimension d => (int)(TypedValue.ApplyDimension(d.Unit, d.Value, context.Resources.DisplayMetrics) + 0.5f),
            ResourceReference r => context.Resources.GetDimensionPixelSize(r.Id),
            int i => i,
            _ => 0,
        };

        /// <summary>The attributes the app's layouts use: id, size, margins, padding, orientation, text, a top compound drawable, visibility, image source, a coordinator child's behavior.</summary>
        static void Apply(Context context, View view, XElement e, ViewGroup parent)
        {
            var id = Reference(A(e, "id"));
            if (id != 0) view.Id = id;
            int w = Size(context, A(e, "layout_width")), h = Size(context, A(e, "layout_height"));
            var lp = LayoutParamsFor(parent, w, h);
            if (lp is ViewGroup.MarginLayoutParams m)
            {
                var all = A(e, "layout_margin");
                // A side-specific margin wins over layout_margin, and Start/End are added to
                // Left/Right. For example, layout_margin 8dp with layout_marginTop 2dp gives a top
                // margin of 2dp here. Android lets layout_margin override every side, and it
                // resolves start and end by layout direction.
                int Margin(string side) => A(e, "layout_margin" + side) is string s ? Pixels(context, s) : all != null ? Pixels(context, all) : 0;
                m.SetMargins(Margin("Left") + Margin("Start"), Margin("Top"), Margin("Right") + Margin("End"), Margin("Bottom"));
            }
            if (A(e, "layout_weight") is string weight && lp is Android.Widget.LinearLayout.LayoutParams ll)
                ll.Weight = float.Parse(weight, CultureInfo.InvariantCulture);
            if (lp is AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams cl
                && e.Attributes().FirstOrDefault(a => a.Name.LocalName == "layout_behavior" && a.Name.Namespace != AndroidNs) is XAttribute behavior)
                cl.Behavior = (AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.Behavior)Activator.CreateInstance(
                    AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(behavior.Value)).FirstOrDefault(t => t != null)
                        ?? throw new InflateException($"Could not inflate Behavior subclass {behavior.Value}"),
                    context, new XmlAttributeSet(e));
            view.LayoutParameters = lp;
            // Only the all-sides padding attribute is read. paddingLeft, paddingTop and the other
            // per-side forms are not applied.
            if (A(e, "padding") is string pad) { var p = Pixels(context, pad); view.SetPadding(p, p, p, p); }
            if (A(e, "orientation") is string o && view is Android.Widget.LinearLayout lin)
                lin.Orientation = o == "vertical" ? Android.Widget.Orientation.Vertical : Android.Widget.Orientation.Horizontal;
            if (A(e, "visibility") is string vis)
                view.Visibility = vis switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if (A(e, "enabled") is string en) view.Enabled = en != "false";
            if (A(e, "clickable") is string click) view.Clickable = click != "false";
            if (A(e, "tag") is string tag) view.Tag = tag;
            if (view is Android.Widget.TextView tv)
            {
                if (A(e, "text") is string text) tv.Text = Text(context, text);
                if (A(e, "hint") is string hint) tv.Hint = Text(context, hint);
                if (A(e, "drawableTop") is string top && Reference(top) is int topId && topId != 0)
                    tv.SetCompoundDrawablesWithIntrinsicBounds(0, topId, 0, 0);
            }
            if (view is Android.Widget.ImageView image && A(e, "src") is string src && Reference(src) is int srcId && srcId != 0)
                image.SetImageResource(srcId);
        }

        static string Text(Context context, string v) => v.StartsWith("@string/", StringComparison.Ordinal) && Reference(v) is int id && id != 0 ? context.GetString(id) : v;

        static ViewGroup.LayoutParams LayoutParamsFor(ViewGroup parent, int w, int h)
        {
            for (var t = parent?.GetType(); t != null && t != typeof(object); t = t.BaseType)
                if (t.GetNestedType("LayoutParams") is Type lp && lp.GetConstructor(new[] { typeof(int), typeof(int) }) is ConstructorInfo c)
                    return (ViewGroup.LayoutParams)c.Invoke(new object[] { w, h });
            // When there is no parent, a MarginLayoutParams is still attached. Android gives the
            // root of a layout inflated without a root no layout params.
            return new ViewGroup.MarginLayoutParams(w, h);
        }

        /// <summary>Fills a menu from a menu resource (items, their ids and titles, groups, submenus).</summary>
        static void InflateMenu(Context context, int menuRes, IMenu menu)
        {
            var file = FileFor("menu", menuRes) ?? throw new InflateException($"Menu #0x{menuRes:x} has no file");
            Fill(context, XDocument.Load(file).Root, menu, 0);
        }

        static void Fill(Context context, XElement parent, IMenu menu, int group)
        {
            foreach (var e in parent.Elements())
            {
                // The group's own attributes, such as visible, enabled and checkableBehavior, are
                // not applied to its items here.
                if (e.Name.LocalName == "group") { Fill(context, e, menu, Reference(A(e, "id"))); continue; }
                if (e.Name.LocalName != "item") continue;
                int order = int.TryParse(A(e, "orderInCategory"), out var o) ? o : 0;
                var item = menu.Add(group, Reference(A(e, "id")), order, Text(context, A(e, "title") ?? ""));
                // Of an item's attributes, only those read below are applied. Attributes such as
                // showAsAction and alphabeticShortcut are ignored.
                if (A(e, "visible") == "false") item.SetVisible(false);
                if (A(e, "enabled") == "false") item.SetEnabled(false);
                if (A(e, "checkable") == "true") item.SetCheckable(true);
                if (A(e, "icon") is string icon && Reference(icon) is int iconId && iconId != 0) item.SetIcon(iconId);
                if (A(e, "actionLayout") is string al && Reference(al) is int layoutId && layoutId != 0) item.SetActionView(Inflate(context, layoutId, null, false));
                if (e.Element("menu") is XElement sub && menu is HostMenu hm && item is HostMenuItem hi)
                {
                    var s = new HostMenu(context) { Item = hi };
                    hi.Sub = s;
                    Fill(context, sub, s, 0);
                }
            }
        }

        /// <summary>The attributes of one layout element, as views read them in their constructors.</summary>
        sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly XAttribute[] attributes;
            public XmlAttributeSet(XElement e) { attributes = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray(); StyleAttribute = Reference((string)e.Attribute("style")); }
            public int StyleAttribute { get; }
            public int AttributeCount => attributes.Length;
            public string GetAttributeName(int index) => attributes[index].Name.LocalName;
            public string GetAttributeValue(int index) => attributes[index].Value;
            public string GetAttributeValue(string namespace_, string name) => attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespace_ == null || a.Name.NamespaceName == namespace_))?.Value;
        }
    }
}
