// Stands in for the Android host: Android.OS of Mono.Android (Bundle, ...).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    [Register("android/os/Bundle", DoNotGenerateAcw = true)]
    public sealed class Bundle : BaseBundle, IParcelable
    {
        readonly Dictionary<string, object> values = new();

        public Bundle() { }
        public Bundle(int capacity) { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        public ICollection<string> KeySet() => values.Keys;
        public override bool ContainsKey(string key) => values.ContainsKey(key);
        public bool IsEmpty => values.Count == 0;
        public int Size() => values.Count;
        public void Remove(string key) => values.Remove(key);
        public void Clear() => values.Clear();
        public void PutAll(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }
        /// <summary>
        /// Only values that are Java.Lang.Object come back here; strings, numbers and arrays give
        /// null, while Android's Get returns any stored value.
        /// </summary>
        public Java.Lang.Object Get(string key) => values.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;
        public Java.Lang.ClassLoader ClassLoader { get; private set; }
        public void SetClassLoader(Java.Lang.ClassLoader loader) => ClassLoader = loader;
        public void PutSparseParcelableArray(string key, Android.Util.SparseArray value) => values[key] = value;
        public Android.Util.SparseArray GetSparseParcelableArray(string key) => Read<Android.Util.SparseArray>(key, null);

        T Read<T>(string key, T fallback) => values.TryGetValue(key, out var v) && v is T t ? t : fallback;

        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string defaultValue) => Read(key, defaultValue);
        public void PutInt(string key, int value) => values[key] = value;
        public int GetInt(string key, int defaultValue = 0) => Read(key, defaultValue);
        public void PutLong(string key, long value) => values[key] = value;
        public long GetLong(string key, long defaultValue = 0) => Read(key, defaultValue);
        public void PutBoolean(string key, bool value) => values[key] = value;
        public bool GetBoolean(string key, bool defaultValue = false) => Read(key, defaultValue);
        public void PutDouble(string key, double value) => values[key] = value;
        public double GetDouble(string key, double defaultValue = 0) => Read(key, defaultValue);
        public void PutFloat(string key, float value) => values[key] = value;
        public float GetFloat(string key, float defaultValue = 0) => Read(key, defaultValue);
        public void PutByteArray(string key, byte[] value) => values[key] = value;
        public byte[] GetByteArray(string key) => Read<byte[]>(key, null);
        public void PutStringArray(string key, string[] value) => values[key] = value;
        public string[] GetStringArray(string key) => Read<string[]>(key, null);
        public void PutIntArray(string key, int[] value) => values[key] = value;
        public int[] GetIntArray(string key) => Read<int[]>(key, null);
        public void PutLongArray(string key, long[] value) => values[key] = value;
        public long[] GetLongArray(string key) => Read<long[]>(key, null);
        public void PutStringArrayList(string key, IList<string> value) => values[key] = value;
        public IList<string> GetStringArrayList(string key) => Read<IList<string>>(key, null);
        public void PutBundle(string key, Bundle value) => values[key] = value;
        public Bundle GetBundle(string key) => Read<Bundle>(key, null);
        public void PutParcelable(string key, IParcelable value) => values[key] = value;
        public Java.Lang.Object GetParcelable(string key) => Read<Java.Lang.Object>(key, null);
    }

    public interface IParcelable : IJavaObject { }
}

namespace Android.OS
{
    /// <summary>A looper's queue: posted work runs in order, each when its time has come, on the
    /// thread that runs the loop (the host runner runs the main looper).</summary>
    [Register("android/os/Looper", DoNotGenerateAcw = true)]
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Looper main = new Looper();
        [ThreadStatic] static Looper current;
        readonly List<(long When, long Seq, Handler Owner, Action Work, object Token, bool Delayed)> queue = new();
        long seq;
        bool quit;

        public static Looper MainLooper => main;
        public static Looper MyLooper() => current;
        /// <summary>
        /// A second call on the same thread does nothing here, where Android's Prepare throws
        /// because a thread may have only one looper.
        /// </summary>
        public static void Prepare() => current ??= new Looper();
        /// <summary>
        /// Can be called any number of times in this stub; Android throws when the main looper has
        /// already been prepared.
        /// </summary>
        public static void PrepareMainLooper() => current = main;
        public System.Threading.Thread Thread { get; private set; }
        public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

        internal void Enqueue(Handler owner, Action work, long delayMillis, object token = null)
        {
            lock (queue)
            {
                queue.Add((SystemClock.UptimeMillis() + Math.Max(0, delayMillis), seq++, owner, work, token, delayMillis > 0));
                System.Threading.Monitor.PulseAll(queue);
            }
        }

        internal void Remove(Handler owner, Func<Action, object, bool> match)
        {
            lock (queue) queue.RemoveAll(x => x.Owner == owner && match(x.Work, x.Token));
        }

        /// <summary>How many pieces of work posted without a delay have run (the host runner tells timers and animations from the app's own steps by it).</summary>
        public long ImmediateWorkRun { get; private set; }

        /// <summary>Runs every piece of work that is due now; answers how many ran.</summary>
        public int RunPending()
        {
            Thread ??= System.Threading.Thread.CurrentThread;
            int n = 0;
            while (TryTakeDue(out var work, out var delayed)) { if (!delayed) ImmediateWorkRun++; work(); n++; }
            return n;
        }

        bool TryTakeDue(out Action work, out bool delayed)
        {
            lock (queue)
            {
                work = null;
                delayed = false;
                if (queue.Count == 0) return false;
                var now = SystemClock.UptimeMillis();
                int best = -1;
                for (int i = 0; i < queue.Count; i++)
                    if (queue[i].When <= now && (best < 0 || queue[i].When < queue[best].When || (queue[i].When == queue[best].When && queue[i].Seq < queue[best].Seq)))
                        best = i;
                if (best < 0) return false;
                work = queue[best].Work;
                delayed = queue[best].Delayed;
                queue.RemoveAt(best);
                return true;
            }
        }

        /// <summary>Runs the queue on the calling thread until Quit.</summary>
        public static void Loop()
        {
            // A thread without a prepared looper runs the main looper here, where Android's Loop
            // throws.
            var l = current ?? main;
            l.Thread = System.Threading.Thread.CurrentThread;
            while (!l.quit)
            {
                l.RunPending();
                lock (l.queue)
                    if (!l.quit) System.Threading.Monitor.Wait(l.queue, 10);
            }
        }

        /// <summary>
        /// Pending work stays queued and only the loop stops, unlike Android's Quit, which drops
        /// pending messages; QuitSafely does the same here, while Android's still runs the work
        /// that is already due.
        /// </summary>
        public void Quit() { lock (queue) { quit = true; System.Threading.Monitor.PulseAll(queue); } }
        public void QuitSafely() => Quit();
    }

    [Register("android/os/Handler", DoNotGenerateAcw = true)]
    public class Handler : Java.Lang.Object
    {
        readonly Action<Message> callback;

        /// <summary>
        /// Falls back to the main looper on a thread that has no looper, where Android's
        /// parameterless Handler throws.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { Looper = looper; }
        public Handler(Looper looper, Action<Message> callback) : this(looper) { this.callback = callback; }
        public Handler(Action<Message> callback) : this() { this.callback = callback; }

        public Looper Looper { get; }

        /// <summary>
        /// Always answers true, even after Quit, where Android answers false once the looper is
        /// quitting.
        /// </summary>
        public bool Post(Action action) { Looper.Enqueue(this, action, 0); return true; }
        public bool Post(Java.Lang.IRunnable r) { Looper.Enqueue(this, r.Run, 0, r); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Looper.Enqueue(this, action, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { Looper.Enqueue(this, r.Run, delayMillis, r); return true; }
        public void RemoveCallbacks(Action action) => Looper.Remove(this, (w, t) => w == action);
        public void RemoveCallbacks(Java.Lang.IRunnable r) => Looper.Remove(this, (w, t) => t == r);

        public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);
        public bool SendMessageDelayed(Message msg, long delayMillis) { msg.Target = this; Looper.Enqueue(this, () => DispatchMessage(msg), delayMillis, msg); return true; }
        public Message ObtainMessage(int what) => new Message { What = what, Target = this };
        public Message ObtainMessage(int what, Java.Lang.Object obj) => new Message { What = what, Obj = obj, Target = this };

        public virtual void DispatchMessage(Message msg)
        {
            if (callback != null) callback(msg);
            else HandleMessage(msg);
        }

        public virtual void HandleMessage(Message msg) { }
    }

    [Register("android/os/Message", DoNotGenerateAcw = true)]
    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Bundle Data { get; set; }
        public Handler Target { get; set; }
        public static Message Obtain() => new Message();
    }

    public static class SystemClock
    {
        /// <summary>
        /// One stopwatch, started on first use, feeds all three clocks here; on Android
        /// ElapsedRealtime counts since boot including deep sleep, and CurrentThreadTimeMillis is
        /// the thread's own running time.
        /// </summary>
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static long UptimeMillis() => clock.ElapsedMilliseconds;
        public static long ElapsedRealtime() => clock.ElapsedMilliseconds;
        public static long CurrentThreadTimeMillis() => clock.ElapsedMilliseconds;
        public static void Sleep(long ms) => System.Threading.Thread.Sleep((int)ms);
    }

    public enum BuildVersionCodes
    {
        Base = 1, Kitkat = 19, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34,
    }

    /// <summary>The device the host stands for.</summary>
    public static class Build
    {
        public static string Model { get; set; } = "Host";
        public static string Device { get; set; } = "host";
        public static string Product { get; set; } = "host";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
            public static string Release { get; set; } = "13";
        }
    }

    /// <summary>The host process.</summary>
    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        /// <summary>Ends the host's process; Android would start the app again in a new one for an activity started just before, here the runner is started again.</summary>
        public static void KillProcess(int pid)
        {
            if (pid != MyPid()) return;
            System.Console.WriteLine("(the app's process was killed: start the runner again, as Android starts the app in a new process)");
            System.Environment.Exit(0);
        }
    }

    public interface IBinder : IJavaObject { }

    public class Binder : Java.Lang.Object, IBinder
    {
        public Binder() { }
    }
}

namespace Android.OS
{
    /// <summary>Shared storage folders, under the host's data folder.</summary>
    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => Dir(System.IO.Path.Combine("external", type ?? ""));

        static Java.IO.File Dir(string name)
        {
            var path = System.IO.Path.Combine(Content.Context.HostDataDirectory, name);
            // Creates the folder, which Android's GetExternalStoragePublicDirectory does not do.
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}

namespace Android.OS
{
    public sealed class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(string path) { FileDescriptor = new Java.IO.FileDescriptor(path); }
        public Java.IO.FileDescriptor FileDescriptor { get; }
        /// <summary>
        /// Does nothing in this stub; Android's Close releases the file descriptor.
        /// </summary>
        public void Close() { }
    }

    /// <summary>A cancellation request handed to a content query; the host's queries finish before one could arrive.</summary>
    public sealed class CancellationSignal : Java.Lang.Object
    {
    }
}
