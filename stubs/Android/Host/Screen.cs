// Stands in for the phone's screen: what the top activity and its showing dialogs hold, listed as
// text (views with index, id name, type and text, and the text a view drew), and the things on it a finger can tap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    public sealed partial class Screen
    {
        /// <summary>One thing on the screen: its line in the listing, its view (if a view), what a tap does, and why a finger
        /// can't reach it now (none: it can).</summary>
        public sealed record Target(string Line, View View, Action Tap) { public string Covered { get; init; } }

        public List<Target> Targets { get; } = new();
        public string Title { get; private set; }
        /// <summary>Where the top dialog's lines begin and end: it takes every touch, the lines before it get none.</summary>
        (int From, int To) modal;

        /// <summary>The topmost dialog showing over the activity (a dialog of another activity, or hidden, is not on the screen).</summary>
        public static Dialog TopDialog(Activity top)
        {
            lock (Dialog.Showing)
                return Dialog.Showing.LastOrDefault(d => top != null && d.Window.DecorView.Visibility == ViewStates.Visible
                    && (d.Context == top || (d.Context as ContextWrapper)?.BaseContext == top));
        }

        public static Screen Of(Activity top)
        {
            var s = new Screen();
            if (top != null)
            {
                s.Title = top.GetType().Name;
                s.Add(top.Window.DecorView, 0);
                s.AddOptionsMenu(top);
            }
            List<Dialog> dialogs;
            lock (Dialog.Showing) dialogs = Dialog.Showing.ToList();
            var modal = TopDialog(top);
            foreach (var d in dialogs)
            {
                if (d == modal) s.modal.From = s.Targets.Count;
                s.AddDialog(d);
                if (d == modal) s.modal.To = s.Targets.Count;
            }
            for (int i = 0; i < s.modal.From; i++) s.Targets[i] = s.Targets[i] with { Covered = "the dialog showing over it takes the touch" };
            // a snackbar showing on the top activity, and its action button when it has one
            if (Google.Android.Material.Snackbar.Snackbar.Current is { } bar && top != null && bar.ParentView.RootView == top.Window.DecorView)
            {
                s.Targets.Add(new Target($"-- snackbar {Quote(bar.Text)}", null, null));
                if (bar.ActionText != null) s.Targets.Add(new Target($"  [{s.Targets.Count}] snackbar action {Quote(bar.ActionText)}", null, bar.PerformAction));
            }
            s.AddNotifications();
            s.AddWidgets();
            return s;
        }

        static string IdName(int id)
        {
            if (id == -1 || id == 0) return null;
            lock (ResourceTable.Names) if (ResourceTable.Names.TryGetValue(id, out var n) && n.StartsWith("id/")) return n.Substring(3);
            return null;
        }

        static string Text(View v) => v switch
        {
            EditText e => Quote(e.Text) + (string.IsNullOrEmpty(e.Hint) ? "" : " hint " + Quote(e.Hint))
                + (string.IsNullOrEmpty(e.Error) ? "" : " error " + Quote(e.Error)),
            Google.Android.Material.TextField.TextInputLayout l when !string.IsNullOrEmpty(l.Error) => "error " + Quote(l.Error),
            CompoundButton c => Quote(c.Text) + (c.Checked ? " [x]" : " [ ]"),
            TextView t => Quote(t.Text),
            ImageView { Drawable: Android.Graphics.Drawables.BitmapDrawable { Bitmap: { } b } } => $"(bitmap {b.Width}x{b.Height})",
            ImageView { Drawable: Android.Graphics.Drawables.ColorDrawable { Color.A: > 0 } c } => $"(colour #{c.Color.ToArgb():X8})",
            ImageView { Drawable: Android.Graphics.Drawables.GradientDrawable { ColorList: { DefaultColor: not 0 } l } } => $"(colour #{l.DefaultColor:X8})",
            _ => string.IsNullOrEmpty(v.ContentDescription) ? "" : "(" + v.ContentDescription + ")",
        };

        static string Quote(string s) => string.IsNullOrEmpty(s) ? "" : "\"" + s.Replace("\n", "\\n") + "\"";

        void Add(View v, int depth)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var id = IdName(v.Id);
            var text = Text(v);
            if (images.TryGetValue(v, out var image)) text = $"{text} ({image})".TrimStart();
            bool tappable = v.HasOnClickListeners || v.Clickable || v is EditText;
            bool listed = id != null || text != "" || tappable || v.HostDrawnText.Count > 0;
            if (listed)
            {
                var line = $"{new string(' ', depth * 2)}[{Targets.Count}] {v.GetType().Name}{(id == null ? "" : " #" + id)} {text}"
                           + (v.Enabled ? "" : " (disabled)");
                Targets.Add(new Target(line.TrimEnd(), v, () => Tap(v)));
                depth++;
                // the text the view drew in the last draw pass, where it shows in the window; a tap touches it there
                foreach (var (drawn, x, y) in v.HostDrawnText)
                    Targets.Add(new Target($"{new string(' ', depth * 2)}[{Targets.Count}] drawn {Quote(drawn)} at {x:0},{y:0}", null, () => TouchAt(v.RootView, x + 1, y - 1)));
                // the text drawn on an image view's bitmap, where on the bitmap; a tap is the image view's
                if (v is ImageView { Drawable: Android.Graphics.Drawables.BitmapDrawable { Bitmap: { } bitmap } })
                    foreach (var (drawn, x, y) in bitmap.HostDrawnText)
                        Targets.Add(new Target($"{new string(' ', depth * 2)}[{Targets.Count}] drawn {Quote(drawn)} at {x:0},{y:0} on the bitmap", null, () => Tap(v)));
            }
            switch (v)
            {
                case Google.Android.Material.Tabs.TabLayout tabs:
                    for (int i = 0; i < tabs.TabCount; i++)
                    {
                        var tab = tabs.GetTabAt(i);
                        Targets.Add(new Target($"{new string(' ', depth * 2)}[{Targets.Count}] tab {Quote(tab.Text)}{(tab.IsSelected ? " (selected)" : "")}", null, tab.Select));
                    }
                    break;
                case AndroidX.AppCompat.Widget.Toolbar bar:
                    if (bar.NavigationIcon != null)
                        Targets.Add(new Target($"{new string(' ', depth * 2)}[{Targets.Count}] navigation button", null, bar.PerformNavigationClick));
                    AddMenu(bar.Menu, depth, item => bar.PerformMenuItemClick(item));
                    break;
                case Google.Android.Material.BottomNavigation.BottomNavigationView nav:
                    AddMenu(nav.Menu, depth, item => nav.PerformItemSelected(item));
                    break;
            }
            var pager = v as AndroidX.ViewPager.Widget.ViewPager;
            for (int i = 0; v is ViewGroup g && i < g.ChildCount; i++)
            {
                // a pager shows only its pages, the one showing marked
                int page = pager?.PageOf(g.GetChildAt(i)) ?? -2;
                if (page == -1) continue;
                if (page >= 0) Targets.Add(new Target($"{new string(' ', depth * 2)}-- page {page + 1} of {pager.Adapter.Count}{(page == pager.CurrentItem ? " (showing)" : "")}", null, null));
                int from = Targets.Count;
                Add(g.GetChildAt(i), depth);
                for (int j = from; page >= 0 && page != pager.CurrentItem && j < Targets.Count; j++)
                    Targets[j] = Targets[j] with { Covered = "that page is not showing: `scroll` the pager to it" };
            }
        }

        /// <summary>A tap: the view's click; when nothing takes the click, a touch (down, up) at the middle of its shown part
        /// goes to the view and then, as on a phone, up to the first parent that takes it (views that read taps from touches).</summary>
        static void Tap(View v)
        {
            // a switch or check box takes the tap in its click, which toggles it (one tap, one toggle); one that
            // takes no clicks leaves the touch to its row
            if (v is CompoundButton c) { if (c.Clickable) { if (c.Enabled) c.PerformClick(); return; } }
            else if (v.PerformClick()) return;
            var t = FingerDown(v);
            if (t.View != null) t.View.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Up, t.X, t.Y, 0));
        }

        /// <summary>A finger put down at the middle of the part of the view the screen shows (its parents clip it, a scroll
        /// view to what is scrolled into sight): the touch goes to the view, then up to the first parent that takes it,
        /// in each one's own coordinates; which one took it, and where.</summary>
        public static (View View, float X, float Y) FingerDown(View v)
        {
            var at = new int[2]; v.GetLocationInWindow(at);
            float l = at[0], t0 = at[1], r = l + v.Width, b = t0 + v.Height;
            for (var p = v.Parent as View; p != null; p = p.Parent as View)
            {
                p.GetLocationInWindow(at);
                l = Math.Max(l, at[0]); t0 = Math.Max(t0, at[1]); r = Math.Min(r, at[0] + p.Width); b = Math.Min(b, at[1] + p.Height);
            }
            float x = (l + r) / 2, y = (t0 + b) / 2;
            for (var t = v; t != null; t = t.Parent as View)
            {
                t.GetLocationInWindow(at);
                if (t.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x - at[0], y - at[1], 0))) return (t, x - at[0], y - at[1]);
            }
            return (null, 0, 0);
        }

        /// <summary>A touch (down, up) at a point of the window, given to its root view as the screen gives it.</summary>
        static void TouchAt(View root, float x, float y)
        {
            root.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
            root.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Up, x, y, 0));
        }

        void AddMenu(IMenu menu, int depth, Action<IMenuItem> tap)
        {
            for (int i = 0; i < menu.Size(); i++)
            {
                var item = menu.GetItem(i);
                if (item.IsVisible) Targets.Add(MenuItem(item, depth, tap));
            }
        }

        /// <summary>The options menu of an activity with an action bar: the activity's items and its shown fragments'.</summary>
        void AddOptionsMenu(Activity a)
        {
            if (a is not AndroidX.AppCompat.App.AppCompatActivity { SupportActionBar: not null } compat) return;
            var menu = new HostMenu(a);
            var fragments = new List<AndroidX.Fragment.App.Fragment>();
            void Collect(AndroidX.Fragment.App.FragmentManager m)
            {
                foreach (var f in m.Fragments.Where(f => f.IsAdded && !f.IsHidden))
                {
                    if (f.HasOptionsMenu && f.MenuVisibility) fragments.Add(f);
                    Collect(f.ChildFragmentManager);
                }
            }
            Collect(compat.SupportFragmentManager);
            if (!a.OnCreateOptionsMenu(menu)) return;
            foreach (var f in fragments) f.OnCreateOptionsMenu(menu, a.MenuInflater);
            a.OnPrepareOptionsMenu(menu);
            foreach (var f in fragments) f.OnPrepareOptionsMenu(menu);
            if (!menu.HasVisibleItems) return;
            Targets.Add(new Target("-- options menu", null, null));
            AddMenu(menu, 1, item => { if (!a.OnOptionsItemSelected(item)) fragments.Any(f => f.OnOptionsItemSelected(item)); });
        }

        /// <summary>The posted notifications; a tap sends the content intent (and clears an auto-cancel one); a cancelled
        /// one is not sent, as the status bar logs it and goes on.</summary>
        void AddNotifications()
        {
            List<KeyValuePair<(string Tag, int Id), Notification>> posted;
            lock (NotificationManager.Posted) posted = NotificationManager.Posted.ToList();
            if (posted.Count == 0) return;
            Targets.Add(new Target("-- notifications", null, null));
            foreach (var (key, n) in posted)
            {
                Targets.Add(new Target($"  [{Targets.Count}] notification {Quote(n.Title)} {Quote(n.Text)}".TrimEnd() + (n.ChannelId == null ? "" : $" (channel {n.ChannelId})"), null, n.ContentIntent == null ? null : () =>
                {
                    if (n.Flags.HasFlag(NotificationFlags.AutoCancel)) lock (NotificationManager.Posted) NotificationManager.Posted.Remove(key);
                    if (n.ContentIntent.Canceled) Device.Current.Log.WriteLine("(the pending intent is gone)");
                    else n.ContentIntent.Send();
                }));
                if (n.ContentView != null) Add(Apply(n.ContentView, new Drawn()), 2);
            }
        }

        void AddDialog(Dialog d)
        {
            Targets.Add(new Target($"-- dialog {d.GetType().Name} {Quote(d.Title)}".TrimEnd(), null, null));
            if (d is AndroidX.AppCompat.App.AlertDialog a)
            {
                if (!string.IsNullOrEmpty(a.Message)) Targets.Add(new Target("  " + Quote(a.Message), null, null));
                if (a.CustomView?.Parent == null) Add(a.CustomView, 1);
                for (int i = 0; a.Items != null && i < a.Items.Length; i++)
                {
                    var which = i;
                    Targets.Add(new Target($"  [{Targets.Count}] item {Quote(a.Items[i])}{(a.CheckedItems?[i] == true ? " [x]" : "")}", null, () => a.ClickItem(which)));
                }
                foreach (var which in new[] { DialogInterface.ButtonPositive, DialogInterface.ButtonNegative, DialogInterface.ButtonNeutral })
                    if (a.GetButton(which) is Button b) Targets.Add(new Target($"  [{Targets.Count}] Button {Quote(b.Text)}{(b.Enabled ? "" : " (disabled)")}", b, () => b.PerformClick()));
            }
            Add(d.Window.DecorView, 1);
        }

        public void Print(TextWriter o)
        {
            o.WriteLine("== " + (Title ?? "(no activity)"));
            foreach (var t in Targets) o.WriteLine(t.Line);
        }

        /// <summary>A target by its index in the listing or by its view's id name or text (the last such, in the top dialog
        /// first, then one a finger reaches); none that a finger can't reach (beneath the top dialog, on a page not showing).</summary>
        public Target Find(string key)
        {
            var t = int.TryParse(key, out var i) ? (i >= 0 && i < Targets.Count ? Targets[i] : null)
                : Match(Targets.Skip(modal.From).Take(modal.To - modal.From), key.TrimStart('#'))
                  ?? Match(Targets.Where(t => t.Covered == null), key.TrimStart('#')) ?? Match(Targets, key.TrimStart('#'));
            if (t?.Covered == null) return t;
            Device.Current.Log.WriteLine($"({t.Covered})");
            return null;
        }

        static Target Match(IEnumerable<Target> targets, string key)
            => targets.LastOrDefault(t => t.View != null && IdName(t.View.Id) == key)
                ?? targets.LastOrDefault(t => t.Line.Contains("\"" + key + "\"") && !t.Line.Contains("hint \"" + key + "\""))
                ?? targets.LastOrDefault(t => t.Line.Contains("\"" + key + "\""));
    }
}
