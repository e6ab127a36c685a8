// Stands in for the phone's launcher and notification shade: widgets are placed on the home screen as a
// launcher does; the RemoteViews of widgets and notifications are drawn as RemoteViews.apply does (the
// layout inflated, the recorded operations done on its views), a list widget's rows come from its
// RemoteViewsService's factory, and a tapped view sends its PendingIntent. A finger's way into a menu
// item's action view and into a web page's links is here too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    public static class Launcher
    {
        /// <summary>Places a widget of the app's provider: a new id (never one given before) in AppWidgetManager, then ENABLED (the provider's
        /// first) and UPDATE with the ids, sent to the provider as the launcher does.</summary>
        public static void Place(Device device, TextWriter o, string name)
        {
            var type = device.App.GetTypes().FirstOrDefault(t => typeof(AppWidgetProvider).IsAssignableFrom(t) && !t.IsAbstract
                && (t.Name == name || t.FullName == name || t.GetCustomAttribute<BroadcastReceiverAttribute>()?.Name == name));
            if (type == null) { o.WriteLine($"(no widget provider {name})"); return; }
            var manager = AppWidgetManager.GetInstance(device.Application);
            var provider = new ComponentName(device.Application, Java.Lang.Class.FromType(type));
            int id;
            bool first;
            // Android never hands out a widget id twice, not in a later run either: the next id is kept in the data folder
            var next = Path.Combine(Context.HostDataDirectory, "appwidget-next-id");
            lock (manager.Widgets)
            {
                first = !manager.Widgets.ContainsValue(provider);
                id = File.Exists(next) ? int.Parse(File.ReadAllText(next)) : 1;
                File.WriteAllText(next, (id + 1).ToString());
                manager.Widgets[id] = provider;
            }
            o.WriteLine($"(widget {id} placed: {type.Name})");
            // placed in the fewest cells of the home screen's grid (4 x 5 cells of 90 x 100 dp on its 360 x 640 dp) that hold the
            // provider's least size (its appwidget-provider's minWidth, minHeight): that size is the widget's options, in dp
            var info = type.GetCustomAttributes<MetaDataAttribute>().FirstOrDefault(m => m.Name == "android.appwidget.provider")?.Resource;
            if (info != null)
            {
                XNamespace android = "http://schemas.android.com/apk/res/android";
                var xml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "xml", info.Substring(info.IndexOf('/') + 1) + ".xml")).Root;
                int Cells(string name, int cell) => (int)Math.Ceiling(int.Parse(((string)xml.Attribute(android + name)).Replace("dp", "")) / (double)cell) * cell;
                int width = Cells("minWidth", 90), height = Cells("minHeight", 100);
                var options = new Bundle();
                foreach (var (key, size) in new[] { (AppWidgetManager.OptionAppwidgetMinWidth, width), (AppWidgetManager.OptionAppwidgetMaxWidth, width),
                             (AppWidgetManager.OptionAppwidgetMinHeight, height), (AppWidgetManager.OptionAppwidgetMaxHeight, height) })
                    options.PutInt(key, size);
                lock (manager.Widgets) manager.Options[id] = options;
            }
            if (first) device.SendBroadcast(new Intent(AppWidgetManager.ActionAppwidgetEnabled).SetClass(device.Application, type));
            device.SendBroadcast(new Intent(AppWidgetManager.ActionAppwidgetUpdate).SetClass(device.Application, type).PutExtra(AppWidgetManager.ExtraAppwidgetIds, new[] { id }));
        }
    }

    public sealed partial class Screen
    {
        /// <summary>The list widgets' factories, by widget and list view, kept as the launcher keeps them bound.</summary>
        static readonly Dictionary<(int Widget, int View), RemoteViewsService.IRemoteViewsFactory> factories = new();
        /// <summary>The drawable resources remote views put in their image views, listed with the views (a bitmap screen lists itself).</summary>
        static readonly ConditionalWeakTable<View, string> images = new();

        /// <summary>What applying remote views leaves to do: the lists' click templates and adapters.</summary>
        sealed class Drawn
        {
            public readonly Dictionary<int, PendingIntent> Templates = new();
            public readonly List<(View List, Intent Adapter)> Adapters = new();
            public readonly Dictionary<int, int> EmptyViews = new();
            public PendingIntent RowTemplate;
        }

        /// <summary>The placed widgets, each with its remote views and its lists' rows.</summary>
        void AddWidgets()
        {
            var manager = AppWidgetManager.GetInstance(Application.Context);
            List<(int Id, ComponentName Provider, RemoteViews Views)> placed;
            lock (manager.Widgets) placed = manager.Widgets.OrderBy(w => w.Key).Select(w => (w.Key, w.Value, manager.Views.GetValueOrDefault(w.Key))).ToList();
            foreach (var (id, provider, views) in placed)
            {
                Targets.Add(new Target($"-- widget {id} {provider.ClassName.Substring(provider.ClassName.LastIndexOf('.') + 1)}{(views == null ? " (not drawn yet)" : "")}", null, null));
                if (views == null) continue;
                var drawn = new Drawn();
                var root = Apply(views, drawn);
                var rows = drawn.Adapters.Select(a => (a.List, Rows: Rows(id, a.List.Id, a.Adapter))).ToList();
                foreach (var (list, r) in rows)
                    if (drawn.EmptyViews.TryGetValue(list.Id, out var empty) && root.FindViewById(empty) is View e)
                        e.Visibility = r.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
                Add(root, 1);
                foreach (var (list, r) in rows)
                {
                    Targets.Add(new Target($"  -- rows of #{IdName(list.Id)}", null, null));
                    for (int n = 0; n < r.Count; n++)
                    {
                        Targets.Add(new Target($"    row {n + 1}", null, null));
                        Add(Apply(r[n], new Drawn { RowTemplate = drawn.Templates.GetValueOrDefault(list.Id) }), 3);
                    }
                }
            }
        }

        /// <summary>What RemoteViews.apply does: the layout inflated and the recorded operations done on its views.</summary>
        static View Apply(RemoteViews remote, Drawn drawn)
        {
            var root = LayoutInflater.From(Application.Context).Inflate(remote.LayoutId, null, false);
            foreach (var (method, id, value) in remote.Actions)
            {
                if (root.FindViewById(id) is not View v) continue;
                switch (method)
                {
                    case "setText": ((TextView)v).Text = (string)value; break;
                    case "setImageResource": ((ImageView)v).SetImageResource((int)value); images.AddOrUpdate(v, ResourceName((int)value)); break;
                    case "setImageBitmap": ((ImageView)v).SetImageBitmap((Android.Graphics.Bitmap)value); images.Remove(v); break; // screen shows an image view's bitmap
                    case "setVisibility": v.Visibility = (ViewStates)value; break;
                    case "setContentDescription": v.ContentDescription = (string)value; break;
                    case "setOnClickPendingIntent": v.Click += (_, _) => Send((PendingIntent)value, null); break;
                    case "setOnClickFillInIntent": v.Click += (_, _) => Send(drawn.RowTemplate, (Intent)value); break;
                    case "setPendingIntentTemplate": drawn.Templates[id] = (PendingIntent)value; break;
                    case "setRemoteAdapter": drawn.Adapters.Add((v, (Intent)value)); break;
                    case "setEmptyView": drawn.EmptyViews[id] = (int)value; break;
                    case "addView": ((ViewGroup)v).AddView(Apply((RemoteViews)value, drawn)); break;
                    case "removeAllViews": ((ViewGroup)v).RemoveAllViews(); break;
                    // a method called by name (setInt, ...) that the view's class lacks: a phone can't apply the views
                    case "setColorFilter" or "setImageAlpha" when v is not ImageView:
                    case "setTextColor" or "setTextSize" when v is not TextView:
                        Device.Current.Log.WriteLine($"(bad remote views: {v.GetType().Name} #{IdName(id)} has no {method}; a phone can't show them)"); break;
                }
            }
            return root;
        }

        static string ResourceName(int id) { lock (ResourceTable.Names) return ResourceTable.Names.TryGetValue(id, out var n) ? n : $"#{id:x}"; }

        /// <summary>Sends a pending intent, a list row's with the row's fill-in intent (its action and data where the
        /// template has none, its extras added), as the launcher does; a cancelled one is not sent.</summary>
        static void Send(PendingIntent p, Intent fillIn)
        {
            if (p == null || p.Canceled) { Device.Current.Log.WriteLine("(the pending intent is gone)"); return; }
            if (fillIn == null) { p.Send(); return; }
            var i = new Intent(p.Intent);
            if (i.Action == null) i.SetAction(fillIn.Action);
            if (i.Data == null && i.Type == null && fillIn.Data != null) i.SetData(fillIn.Data);
            if (fillIn.Extras is Bundle extras) i.PutExtras(extras);
            switch (p.Kind)
            {
                case PendingIntentKind.Activity: p.Context.StartActivity(i); break;
                case PendingIntentKind.Broadcast: p.Context.SendBroadcast(i); break;
                default: p.Context.StartService(i); break;
            }
        }

        /// <summary>A list's rows from its adapter's RemoteViewsService: the service bound and the factory made once
        /// (on the main thread), its data loaded the first time and after each NotifyAppWidgetViewDataChanged, and
        /// its rows read, on a binder thread as Android does.</summary>
        static List<RemoteViews> Rows(int widget, int view, Intent adapter)
        {
            var manager = AppWidgetManager.GetInstance(Application.Context);
            bool changed;
            lock (manager.Widgets) changed = manager.DataChanged.RemoveAll(d => d.WidgetId == widget && d.ViewId == view) > 0;
            if (!factories.TryGetValue((widget, view), out var factory))
            {
                var type = Device.Current.Resolve(adapter, typeof(RemoteViewsService));
                if (type == null) return new List<RemoteViews>();
                var service = (RemoteViewsService)Device.Create(type);
                service.OnCreate();
                factories[(widget, view)] = factory = service.OnGetViewFactory(adapter);
                factory.OnCreate();
                changed = true;
            }
            var rows = System.Threading.Tasks.Task.Run(() =>
            {
                if (changed) factory.OnDataSetChanged();
                return Enumerable.Range(0, factory.Count).Select(factory.GetViewAt).Where(r => r != null).ToList();
            });
            while (!rows.Wait(5)) Looper.MainLooper.RunPending();
            return rows.Result;
        }

        /// <summary>A menu item's line and tap: one with an action view is that view's clickable part, enabled or not.</summary>
        Target MenuItem(IMenuItem item, int depth, Action<IMenuItem> tap)
        {
            var view = item.ActionView == null ? null : ClickablePart(item.ActionView);
            var enabled = item.IsEnabled && (item.ActionView == null || view?.Enabled == true);
            return new Target($"{new string(' ', depth * 2)}[{Targets.Count}] menu item {Quote(item.TitleFormatted?.ToString())}{(enabled ? "" : " (disabled)")}", view,
                !enabled ? null : view != null ? () => Tap(view) : () => tap(item));
        }

        static View ClickablePart(View v)
        {
            if (v.Clickable || v.HasOnClickListeners) return v;
            for (int i = 0; v is ViewGroup g && i < g.ChildCount; i++)
                if (ClickablePart(g.GetChildAt(i)) is View c) return c;
            return null;
        }
    }
}
