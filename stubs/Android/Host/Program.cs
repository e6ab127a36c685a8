// Stands in for a phone with the app installed, and the user's finger: starts the app as Android's
// launcher does (see Device), pumps its main looper, and reads plain commands on standard input.
//
//   dotnet run --project stubs/Android/Host -- [--data DIR] [--idle MS]
//
// Commands (one a line; each runs once the app has been idle for --idle ms, 1000 by default, or after 30 s):
//   screen                              the top activity's views and the showing dialogs, numbered, the
//                                       notifications and the home screen's widgets (their remote views)
//   click <n | id-name | text>          tap that view, tab, menu item, dialog button or item, widget view, link
//   type <n | id-name> [text]           put text into that edit field (no text: clear it)
//   ime <n | id-name> [done|go|send|next|search]   press the keyboard's action key in that edit field
//   scroll <n | id-name> <dy>           drag that scrolling view (or the nearest one holding that view) dy pixels
//                                       on (negative: back), as a finger does: a list binds the rows coming in; a pager
//                                       is swiped, past 25dp to its next page (negative: the one before)
//   swipe <n | id-name> <left|right>    swipe that list row (or the row holding that view) sideways, as its touch helper takes it
//   back                                press the back key
//   home                                press the home key (the app goes to the background; `intent android.intent.action.MAIN` brings it back)
//   alarms [next]                       list the alarms set; `next` fires the soonest now
//   answer [file]                       the gallery or camera the app opened for a result gives that picture
//                                       (none: cancelled)
//   widget <provider>                   place a widget of the app's provider on the home screen (a new id each time, across runs)
//   drag <n | id-name> <drawn text>     hold that view and drop what it drags on that drawn text
//   intent <action> [uri] [mime/type] [component] [key=value | key:int|long|bool|int[]=value ...]   start an activity,
//                                       service or broadcast, as Android would ("..." quotes a word with spaces)
//   log [text]                          the app's own log entries (its log file's) holding that text, or from that file
//   wait <ms>                           let the app run that long before the next command
//   crash                               make the app fault on its main thread
//   quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Views.InputMethods;
using Android.Widget;

namespace AndroidHost
{
    public static class Program
    {
        /// <summary>The longest a command waits for the app to become idle.</summary>
        const int MaxWaitMs = 30000;

        public static int Main(string[] args)
        {
            // The phone stands in Japan: the process's local zone is Tokyo's before anything reads the time.
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            string data = Environment.GetEnvironmentVariable("ANDROID_HOST_DATA") ?? ".host-data";
            int idleMs = 1000;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--idle") idleMs = int.Parse(args[i + 1]);
                else { Console.Error.WriteLine("usage: AndroidHost [--data DIR] [--idle MS]"); return 2; }
            }
            return Run(LoadApp(), data, idleMs, Console.In, Console.Out);
        }

        /// <summary>Starts the app and serves the commands read from input until it ends or `quit`; answers 1 on a crash.</summary>
        public static int Run(Assembly app, string data, int idleMs, TextReader input, TextWriter o)
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Crash(o, e.ExceptionObject);
            bool interactive = input == Console.In && !Console.IsInputRedirected;
            var device = new Device(app, data) { Log = o };
            o.WriteLine($"data folder: {Context.HostDataDirectory}");
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (string line; (line = input.ReadLine()) != null;) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            long busyAt = 0, waitUntil = 0, commandAt = 0;
            bool prompted = false;
            Screen last = null;
            try
            {
                device.Launch();
                while (true)
                {
                    if (device.Pump() > 0 | ReportMessages(o)) { busyAt = clock.ElapsedMilliseconds; continue; }
                    var now = clock.ElapsedMilliseconds;
                    if ((now - busyAt < idleMs && now - commandAt < MaxWaitMs) || now < waitUntil) { Thread.Sleep(5); continue; }
                    if (!prompted && interactive) { o.Write("> "); o.Flush(); prompted = true; }
                    if (!commands.TryTake(out var line, 20)) { if (commands.IsCompleted) return 0; continue; }
                    prompted = false;
                    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0) continue;
                    if (!interactive) o.WriteLine("> " + line.Trim());
                    switch (words[0])
                    {
                        case "quit": return 0;
                        case "crash": throw new InvalidOperationException("crash induced on the main thread (as `adb shell am crash`)");
                        case "screen":
                            last = Screen.Of(device.Top); last.Print(o);
                            if (device.Waiting != null) o.WriteLine($"-- another app is open over the app: {device.Waiting} (`answer <file>` or `back`)");
                            break;
                        case "back": device.Back(); last = null; break;
                        case "home": device.Home(); last = null; break;
                        case "alarms": device.Alarms(words.Length > 1 && words[1] == "next"); break;
                        case "log":
                            // The app's own log (what its log file gets), entries holding the text given.
                            foreach (var e in Garvivik.Client.Logger.Buffer.ToArray().Where(e => e.Message?.Contains(line.Trim().Substring(3).Trim()) == true || (e.Path ?? "").Contains(line.Trim().Substring(3).Trim())))
                                o.WriteLine($"log {e.Timestamp:HH:mm:ss.fff} {e.Level} {Path.GetFileNameWithoutExtension(e.Path)} {e.MemberName} | {e.Message}");
                            break;
                        case "wait": waitUntil = now + (words.Length > 1 ? int.Parse(words[1]) : idleMs); break;
                        case "click" when words.Length > 1:
                        {
                            var t = (last ?? Screen.Of(device.Top)).Find(line.Trim().Substring(6).Trim());
                            if (t?.Tap == null) o.WriteLine("(nothing to click there; `screen` lists what is)");
                            else t.Tap();
                            last = null;
                            break;
                        }
                        case "type" when words.Length > 1:
                        {
                            var t = (last ?? Screen.Of(device.Top)).Find(words[1]);
                            if (t?.View is not EditText edit) { o.WriteLine("(no edit field there)"); break; }
                            var text = words.Length > 2 ? words[2] : "";
                            edit.RequestFocus();
                            edit.Text = text;
                            edit.SetSelection(text.Length);
                            last = null;
                            break;
                        }
                        case "ime" when words.Length > 1:
                        {
                            var t = (last ?? Screen.Of(device.Top)).Find(words[1]);
                            if (t?.View is not EditText edit) { o.WriteLine("(no edit field there)"); break; }
                            // the field's own action, else Done, as a single-line field gives the keyboard
                            var action = words.Length > 2 ? Enum.Parse<ImeAction>(words[2], true) : edit.ImeOptions & ImeAction.ImeMaskAction;
                            edit.OnEditorAction(action > ImeAction.None ? action : ImeAction.Done);
                            last = null;
                            break;
                        }
                        case "scroll" when words.Length > 2 && int.TryParse(words[2], out var dy) && dy != 0:
                        {
                            var v = (last ?? Screen.Of(device.Top)).Find(words[1])?.View;
                            while (v != null && !v.CanScrollVertically(dy) && !v.CanScrollHorizontally(dy)) v = v.Parent as Android.Views.View;
                            if (v == null) { o.WriteLine("(nothing there scrolls that way)"); break; }
                            if (v is AndroidX.ViewPager.Widget.ViewPager)
                            {   // a pager pages by a finger's swipe across it
                                float x = v.Width / 2f, y = v.Height / 2f;
                                foreach (var (action, ms, dx) in new[] { (Android.Views.MotionEventActions.Down, 0, 0), (Android.Views.MotionEventActions.Move, 20, dy / 2), (Android.Views.MotionEventActions.Up, 40, dy) })
                                    v.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, ms, action, x - dx, y, 0));
                                last = null;
                                break;
                            }
                            var list = v as AndroidX.RecyclerView.Widget.RecyclerView;
                            list?.DispatchScrollState(AndroidX.RecyclerView.Widget.RecyclerView.ScrollStateDragging);
                            if (v.CanScrollVertically(dy)) v.ScrollBy(0, dy); else v.ScrollBy(dy, 0);
                            list?.DispatchScrollState(AndroidX.RecyclerView.Widget.RecyclerView.ScrollStateIdle);
                            last = null;
                            break;
                        }
                        case "swipe" when words.Length > 2 && line.Trim().Split(' ')[^1] is "left" or "right":
                        {   // a finger swiping a list's row sideways, as its touch helper takes it (swipe to delete)
                            var side = line.Trim().Split(' ')[^1];
                            var v = (last ?? Screen.Of(device.Top)).Find(line.Trim()[5..^side.Length].Trim())?.View;
                            while (v != null && v.Parent is not AndroidX.RecyclerView.Widget.RecyclerView) v = v.Parent as Android.Views.View;
                            var rv = v?.Parent as AndroidX.RecyclerView.Widget.RecyclerView;
                            var holder = rv?.GetChildViewHolder(v);
                            int dir = side == "left" ? AndroidX.RecyclerView.Widget.ItemTouchHelper.Left : AndroidX.RecyclerView.Widget.ItemTouchHelper.Right;
                            if (holder == null || !rv.HostTouchHelpers.ToArray().Any(h => h.HostSwipe(holder, dir))) o.WriteLine("(nothing there swipes that way)");
                            last = null;
                            break;
                        }
                        case "hold" when words.Length > 2 && int.TryParse(line.Trim().Split(' ')[^1], out var holdMs):
                        {   // a finger kept down on a view (as a tap's goes down) while the app runs for ms, then lifted
                            var ms = line.Trim().Split(' ')[^1];
                            var v = (last ?? Screen.Of(device.Top)).Find(line.Trim()[4..^ms.Length].Trim())?.View;
                            var t = v == null ? default : Screen.FingerDown(v);
                            if (t.View == null) { o.WriteLine("(nothing there takes a touch; `screen` lists what is)"); break; }
                            var until = clock.ElapsedMilliseconds + holdMs;
                            while (clock.ElapsedMilliseconds < until) { device.Pump(); Thread.Sleep(5); }
                            t.View.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, holdMs, Android.Views.MotionEventActions.Up, t.X, t.Y, 0));
                            last = null;
                            break;
                        }
                        case "answer": device.Answer(words.Length > 1 ? line.Trim().Substring(6).Trim() : null); last = null; break;
                        case "widget" when words.Length > 1: Launcher.Place(device, o, words[1]); last = null; break;
                        case "drag" when words.Length > 2:
                        {
                            var sc = last ?? Screen.Of(device.Top);
                            // the drop's place: a text the screen drew (the first so drawn), else the line of that index
                            var from = sc.Find(words[1]);
                            var to = sc.Targets.FirstOrDefault(t => t.Covered == null && t.Line.Contains($"] drawn \"{words[2]}\" at ")) ?? sc.Find(words[2]);
                            var m = System.Text.RegularExpressions.Regex.Match(to?.Line ?? "", @" at (-?\d+),(-?\d+)$");
                            if (from?.View == null || !m.Success) { o.WriteLine("(drag: from a view to a drawn text)"); break; }
                            // the finger goes down on the view; one that takes no touch leaves it to its nearest parent that does
                            Screen.FingerDown(from.View);
                            var until = clock.ElapsedMilliseconds + 1000;
                            while (clock.ElapsedMilliseconds < until && !Android.Views.View.HostIsDragging) { device.Pump(); Thread.Sleep(5); }
                            o.WriteLine(Android.Views.View.HostIsDragging ? "(dragging)" : "(no drag started)");
                            Android.Views.View.HostDrop(int.Parse(m.Groups[1].Value) + 1, int.Parse(m.Groups[2].Value) - 1);
                            last = null;
                            break;
                        }
                        case "intent" when words.Length > 1:
                            StartIntent(device, o, System.Text.RegularExpressions.Regex.Matches(line, "(?:\"[^\"]*\"|[^\\s\"])+").Select(m => m.Value.Replace("\"", "")).Skip(1).ToArray());
                            last = null;
                            break;
                        default: o.WriteLine("commands: screen, click <n|id|text>, type <n|id> [text], ime <n|id> [action], scroll <n|id> <dy>, swipe <n|id> <left|right>, hold <n|id> <ms>, back, home, alarms [next], answer [file], widget <provider>, drag <n|id> <drawn text>, intent <action> [uri] [mime/type] [component] [key[:type]=value ...], wait <ms>, crash, quit"); break;
                    }
                    busyAt = commandAt = clock.ElapsedMilliseconds;
                }
            }
            // as Android: an exception on the main thread raises the app's unhandled-exception handlers (and Crash), then the process ends
            catch (Exception e) { System.Runtime.ExceptionServices.ExceptionHandling.RaiseAppDomainUnhandledExceptionEvent(e); return 1; }
        }

        /// <summary>The app's assembly, named by the project (AssemblyMetadata "AndroidHostApp").</summary>
        static Assembly LoadApp()
            => Assembly.Load(typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "AndroidHostApp").Value);

        static void Crash(TextWriter o, object e)
        {
            o.WriteLine("crash: the app stopped with an unhandled exception");
            o.WriteLine(e);
            o.Flush();
        }

        /// <summary>As a notification's, widget's, link's or another app's tap would: an activity if one takes the intent, else a broadcast.</summary>
        static void StartIntent(Device device, TextWriter o, string[] a)
        {
            var intent = new Intent(a[0] == "-" ? null : a[0]);
            foreach (var w in a.Skip(1))
            {
                if (intent.Data == null && w.Contains(':') && !w.Contains('=')) intent.SetData(Android.Net.Uri.Parse(w));
                else if (w.Contains('=')) PutExtra(intent, w.Substring(0, w.IndexOf('=')), w.Substring(w.IndexOf('=') + 1));
                else if (w.Contains('/')) intent.Type = w;
                else intent.SetClassName(Context.HostPackageName, w);
            }
            intent.AddFlags(ActivityFlags.NewTask);
            if (device.Resolve(intent, typeof(Android.App.Activity)) != null) device.StartActivity(intent, null, -1);
            else if (device.Resolve(intent, typeof(Android.App.Service)) != null && intent.Component != null) device.StartService(intent);
            else device.SendBroadcast(intent);
        }

        /// <summary>An extra as text, or typed as the app reads it: name:int=5, name:long=5, name:bool=true, name:int[]=1,2.</summary>
        static void PutExtra(Intent intent, string key, string value)
        {
            var type = key.Contains(':') ? key.Substring(key.LastIndexOf(':') + 1) : null;
            var name = type == null ? key : key.Substring(0, key.LastIndexOf(':'));
            switch (type)
            {
                case "int": intent.PutExtra(name, int.Parse(value)); break;
                case "long": intent.PutExtra(name, long.Parse(value)); break;
                case "bool": intent.PutExtra(name, bool.Parse(value)); break;
                case "int[]": intent.PutExtra(name, value.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray()); break;
                default: intent.PutExtra(key, value); break;
            }
        }

        static Toast lastToast;
        static Google.Android.Material.Snackbar.Snackbar lastSnackbar;

        /// <summary>Prints a toast or snackbar when one shows.</summary>
        static bool ReportMessages(TextWriter o)
        {
            bool any = false;
            if (Toast.LastShown is Toast t && t != lastToast) { lastToast = t; o.WriteLine("toast: " + t.Text); any = true; }
            if (Google.Android.Material.Snackbar.Snackbar.Current is { } s && s != lastSnackbar) { lastSnackbar = s; o.WriteLine("snackbar: " + s.Text); any = true; }
            return any;
        }
    }
}
