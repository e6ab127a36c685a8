// Stands in for the Android host: intents, receivers, content resolver and the manifest attributes
// of Mono.Android's Android.Content. Intents carry their action, data and extras; the host runner
// delivers them.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    /// <summary>
    /// Imitates Android's content classes on the host. Intents hold an action, data, flags,
    /// categories and an extras bundle that callers only ever get a copy of. The content resolver
    /// routes each URI by its host to a static table of providers, seeded with an in-memory media
    /// store. Parcels keep written values as an ordered list of objects rather than as a byte
    /// buffer.
    /// </summary>
    [Flags]
    public enum ActivityFlags
    {
        None = 0, GrantReadUriPermission = 1, GrantWriteUriPermission = 2, NoHistory = 0x40000000, SingleTop = 0x20000000, NewTask = 0x10000000,
        MultipleTask = 0x08000000, ClearTop = 0x04000000, ForwardResult = 0x02000000, PreviousIsTop = 0x01000000, ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000, ResetTaskIfNeeded = 0x00200000, LaunchedFromHistory = 0x00100000, NewDocument = 0x00080000,
        NoUserAction = 0x00040000, ReorderToFront = 0x00020000, NoAnimation = 0x00010000, ClearTask = 0x00008000, TaskOnHome = 0x00004000,
        ReceiverForeground = 0x10000000,
    }

    [Register("android/content/Intent", DoNotGenerateAcw = true)]
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionInsertOrEdit = "android.intent.action.INSERT_OR_EDIT";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED";
        public const string ActionTimezoneChanged = "android.intent.action.TIMEZONE_CHANGED";
        public const string ActionTimeSet = "android.intent.action.TIME_SET";
        public const string ActionDateChanged = "android.intent.action.DATE_CHANGED";
        public const string ActionProviderChanged = "android.intent.action.PROVIDER_CHANGED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

        readonly List<string> categories = new();
        Bundle extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { SetClass(packageContext, type); }
        public Intent(Context packageContext, Java.Lang.Class cls) { SetClass(packageContext, cls.Type); }
        public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type) : this(packageContext, type) { Action = action; Data = uri; }
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; Type = o.Type; Flags = o.Flags; Package = o.Package; Component = o.Component; ClipData = o.ClipData;
            categories.AddRange(o.categories);
            if (o.extras != null) extras = new Bundle(o.extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public string Package { get; set; }
        public ComponentName Component { get; set; }
        public ClipData ClipData { get; set; }
        public ICollection<string> Categories => categories;
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        /// <summary>The managed type of the component this intent names, if it names one.</summary>
        public Type ComponentType { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        /// <summary>Names the component, replacing any an earlier SetClass named.</summary>
        public Intent SetComponent(ComponentName component) { Component = component; if (component?.ClassName != ComponentType?.FullName) ComponentType = null; return this; }
        public Intent SetClass(Context packageContext, Type type) { ComponentType = type; Component = new ComponentName(packageContext?.PackageName ?? Context.HostPackageName, type.FullName); return this; }
        public Intent SetClass(Context packageContext, Java.Lang.Class cls) => SetClass(packageContext, cls.Type);
        public Intent SetClassName(Context packageContext, string className) => SetComponent(new ComponentName(packageContext.PackageName, className));
        public Intent SetClassName(string packageName, string className) => SetComponent(new ComponentName(packageName, className));
        public Intent AddCategory(string category) { if (!categories.Contains(category)) categories.Add(category); return this; }
        public bool HasExtra(string name) => extras != null && extras.ContainsKey(name);

        Bundle E => extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { E.PutString(name, value); return this; }
        public Intent PutExtra(string name, Java.Lang.ICharSequence value) { E.PutString(name, value?.ToString()); return this; }
        public Intent PutExtra(string name, int value) { E.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { E.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { E.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { E.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, float value) { E.PutFloat(name, value); return this; }
        public Intent PutExtra(string name, byte[] value) { E.PutByteArray(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { E.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, int[] value) { E.PutIntArray(name, value); return this; }
        public Intent PutExtra(string name, long[] value) { E.PutLongArray(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { E.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { E.PutParcelable(name, value); return this; }
        public Intent PutExtras(Bundle extras) { E.PutAll(extras); return this; }
        public Intent PutExtras(Intent src) { if (src.extras != null) E.PutAll(src.extras); return this; }

        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => extras == null ? defaultValue : extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);
        public byte[] GetByteArrayExtra(string name) => extras?.GetByteArray(name);
        public int[] GetIntArrayExtra(string name) => extras?.GetIntArray(name);
        public Bundle GetBundleExtra(string name) => extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => extras?.GetParcelable(name);

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title) => CreateChooser(target, title?.ToString());

        /// <summary>The intent as a URI (intent: scheme with the action, data and string extras).</summary>
        public string ToUri(IntentUriType flags)
        {
            // The flags argument is ignored, and type, launch flags, package and non-string extras
            // are never written. Android writes those too, and with the intent-scheme flag it
            // starts the result with intent: instead of the data URI.
            var sb = new System.Text.StringBuilder(Data?.ToString() ?? "");
            sb.Append("#Intent;");
            if (Action != null) sb.Append("action=").Append(Uri.EscapeDataString(Action)).Append(';');
            foreach (var c in categories) sb.Append("category=").Append(Uri.EscapeDataString(c)).Append(';');
            if (Component != null) sb.Append("component=").Append(Uri.EscapeDataString(Component.FlattenToString())).Append(';');
            if (extras != null) foreach (var k in extras.KeySet()) if (extras.GetString(k) is string v) sb.Append("S.").Append(Uri.EscapeDataString(k)).Append('=').Append(Uri.EscapeDataString(v)).Append(';');
            return sb.Append("end").ToString();
        }

        /// <summary>
        /// The intent goes into the parcel as one copied object, not as flattened fields as on
        /// Android, so only this stub's Parcel can read it back.
        /// </summary>
        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteValue(new Intent(this));
        public void ReadFromParcel(Parcel @in)
        {
            if (@in.ReadValue() is not Intent o) return;
            Action = o.Action; Data = o.Data; Type = o.Type; Flags = o.Flags; Package = o.Package; Component = o.Component; ComponentType = o.ComponentType; ClipData = o.ClipData;
            categories.Clear(); categories.AddRange(o.categories);
            extras = o.extras == null ? null : new Bundle(o.extras);
        }

        /// <summary>
        /// Categories are not compared here, unlike Android, whose filterEquals also requires equal
        /// category sets.
        /// </summary>
        public bool FilterEquals(Intent other) => other != null && other.Action == Action && Equals(other.Data, Data) && other.Type == Type && Equals(other.Component, Component) && other.Package == Package;
    }

    [Flags] public enum IntentUriType { None = 0, Scheme = 1, AndroidAppScheme = 2 }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new();
        readonly List<string> categories = new();
        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }
        public void AddAction(string action) => actions.Add(action);
        public bool HasAction(string action) => actions.Contains(action);
        public void AddCategory(string category) => categories.Add(category);
        readonly List<string> schemes = new();
        readonly List<(string Host, string Port)> authorities = new();
        public void AddDataScheme(string scheme) => schemes.Add(scheme);
        public void AddDataAuthority(string host, string port) => authorities.Add((host, port));
        public IntentFilterPriority Priority { get; set; }
    }

    public enum IntentFilterPriority { LowPriority = -1000, HighPriority = 1000 }

    public sealed class ComponentName : Java.Lang.Object, IParcelable
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        /// <summary>
        /// A null context falls back to Context.HostPackageName in this stub, where Android throws
        /// NullPointerException.
        /// </summary>
        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName ?? Context.HostPackageName, cls.FullName) { }
        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg, cls.Type) { }
        public ComponentName(Context pkg, string cls) : this(pkg?.PackageName ?? Context.HostPackageName, cls) { }
        public string PackageName { get; }
        public string ClassName { get; }
        public string FlattenToString() => PackageName + "/" + ClassName;
        public override bool Equals(object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;
        public override int GetHashCode() => HashCode.Combine(PackageName, ClassName);
        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
    }

    [Register("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract void OnReceive(Context context, Intent intent);
        public int ResultCode { get; set; }

    }

    /// <summary>Content values: column name to value.</summary>
    public sealed class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new();
        public void Put(string key, string value) => values[key] = value;
        public void Put(string key, int value) => values[key] = value;
        public void Put(string key, long value) => values[key] = value;
        public void Put(string key, bool value) => values[key] = value;
        public void Put(string key, double value) => values[key] = value;
        public void Put(string key, byte[] value) => values[key] = value;
        public void PutNull(string key) => values[key] = null;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        /// <summary>
        /// A byte[] value gives null here, unlike Android, which returns the stored array.
        /// </summary>
        public Java.Lang.Object Get(string key) => values.TryGetValue(key, out var v) ? v switch { null => null, string s => s, int i => i, long l => l, bool b => b, double d => d, _ => null } : null;
        public string GetAsString(string key) => values.TryGetValue(key, out var v) ? v?.ToString() : null;
        /// <summary>
        /// A string that is not a number makes Convert throw FormatException, here and in the
        /// numeric getters below. Android's getAsInteger returns null for such a string.
        /// </summary>
        public Java.Lang.Integer GetAsInteger(string key) => values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Integer(Convert.ToInt32(v)) : null;
        public Java.Lang.Long GetAsLong(string key) => values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Long(Convert.ToInt64(v)) : null;
        public ICollection<string> KeySet() => values.Keys;
        public void Clear() => values.Clear();
        public void Remove(string key) => values.Remove(key);
        public Java.Lang.Boolean GetAsBoolean(string key) => values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Boolean(Convert.ToBoolean(v)) : null;
        public Java.Lang.Double GetAsDouble(string key) => values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Double(Convert.ToDouble(v)) : null;
        public Java.Lang.Float GetAsFloat(string key) => values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Float(Convert.ToSingle(v)) : null;
        public Java.Lang.Short GetAsShort(string key) => values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Short(Convert.ToInt16(v)) : null;
        public Java.Lang.Byte GetAsByte(string key) => values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Byte(Convert.ToSByte(v)) : null;
        public byte[] GetAsByteArray(string key) => values.TryGetValue(key, out var v) ? v as byte[] : null;
        public int Size() => values.Count;
        internal IReadOnlyDictionary<string, object> Values => values;
    }

    /// <summary>Providers answer through the host's registered content providers (the media store, the app's own); a URI of none gets no cursor.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public static readonly Dictionary<string, ContentProvider> Providers = new() { [Android.Provider.MediaStore.Authority] = new MediaStoreProvider() };

        ContentProvider Find(Android.Net.Uri uri) { lock (Providers) return uri?.Host != null && Providers.TryGetValue(uri.Host, out var p) ? p : null; }

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
            => Find(uri)?.Query(uri, projection, selection, selectionArgs, sortOrder);
        /// <summary>
        /// With no provider for the URI's host, Insert gives null and Update and Delete give 0 in
        /// this stub, whereas Android throws IllegalArgumentException for an unknown URL.
        /// </summary>
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values) => Find(url)?.Insert(url, values);
        public int Update(Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs) => Find(uri)?.Update(uri, values, where, selectionArgs) ?? 0;
        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs) => Find(url)?.Delete(url, where, selectionArgs) ?? 0;
        /// <summary>The provider's type of the URI; the device's calendar provider (not here to query) types its events as Android's does.</summary>
        public string GetType(Android.Net.Uri url) => Find(url)?.GetType(url) ?? (url?.Host != Android.Provider.CalendarContract.Authority ? null
            : url.Path == "/events" ? "vnd.android.cursor.dir/event" : System.Text.RegularExpressions.Regex.IsMatch(url.Path ?? "", @"^/events/\d+$") ? "vnd.android.cursor.item/event" : null);

        public System.IO.Stream OpenInputStream(Android.Net.Uri uri)
            => System.IO.File.OpenRead(uri?.Scheme == "file" ? uri.Path : OpenFileDescriptor(uri, "r").FileDescriptor.Path);
        public System.IO.Stream OpenOutputStream(Android.Net.Uri uri)
            => System.IO.File.Create(uri?.Scheme == "file" ? uri.Path : OpenFileDescriptor(uri, "w").FileDescriptor.Path);

        readonly List<(Android.Net.Uri Uri, bool Descendants, Android.Database.ContentObserver Observer)> observers = new();
        public void RegisterContentObserver(Android.Net.Uri uri, bool notifyForDescendants, Android.Database.ContentObserver observer) { lock (observers) observers.Add((uri, notifyForDescendants, observer)); }
        public void UnregisterContentObserver(Android.Net.Uri observer) { }
        public void UnregisterContentObserver(Android.Database.ContentObserver observer) { lock (observers) observers.RemoveAll(o => o.Observer == observer); }

        public void NotifyChange(Android.Net.Uri uri, Android.Database.ContentObserver observer)
        {
            (Android.Net.Uri Uri, bool Descendants, Android.Database.ContentObserver Observer)[] list;
            lock (observers) list = observers.ToArray();
            var s = uri?.ToString() ?? "";
            foreach (var o in list)
                if (o.Observer != observer && (o.Uri.ToString() == s || (o.Descendants && s.StartsWith(o.Uri.ToString(), StringComparison.Ordinal))))
                    o.Observer.DispatchChange(false, uri);
        }

        public ContentProviderClient AcquireContentProviderClient(Android.Net.Uri uri) { var p = Find(uri); return p == null ? null : new ContentProviderClient(p); }
        public ContentProviderClient AcquireUnstableContentProviderClient(string name) => AcquireContentProviderClient(name);
        public ContentProviderClient AcquireUnstableContentProviderClient(Android.Net.Uri uri) => AcquireContentProviderClient(uri);
        /// <summary>A file: URI's file, or what the provider of a content: URI opens.</summary>
        public Android.OS.ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode)
            => uri?.Scheme == "file" && System.IO.File.Exists(uri.Path) ? new Android.OS.ParcelFileDescriptor(uri.Path)
                : uri?.Scheme == "content" && Find(uri) is ContentProvider p ? p.OpenFile(uri, mode) : throw new Java.IO.FileNotFoundException(uri?.ToString());
        public ContentProviderClient AcquireContentProviderClient(string name) { lock (Providers) return Providers.TryGetValue(name, out var p) ? new ContentProviderClient(p) : null; }
    }

    public sealed class ContentProviderClient : Java.Lang.Object
    {
        readonly ContentProvider provider;
        internal ContentProviderClient(ContentProvider provider) { this.provider = provider; }
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => provider.Query(uri, projection, selection, selectionArgs, sortOrder);
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values) => provider.Insert(url, values);
        public int Update(Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs) => provider.Update(uri, values, where, selectionArgs);
        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs) => provider.Delete(url, where, selectionArgs);
        public bool Release() => true;
        public void Close() { }
        /// <summary>The query runs at once on the host, so there is nothing for the signal to cancel.</summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder, Android.OS.CancellationSignal cancellationSignal) => Query(uri, projection, selection, selectionArgs, sortOrder);
    }

    [Register("android/content/ContentProvider", DoNotGenerateAcw = true)]
    public abstract class ContentProvider : Java.Lang.Object
    {
        protected ContentProvider() { }
        public Context Context { get; set; }
        public abstract bool OnCreate();
        public abstract Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
        public abstract string GetType(Android.Net.Uri uri);
        public abstract Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values);
        public abstract int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs);
        public abstract int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);
        public virtual Android.OS.ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode) => throw new Java.IO.FileNotFoundException("No files supported by provider at " + uri);
    }

    /// <summary>The system's media store (authority "media"): the pictures put in it (by the host runner's gallery, or saved by the app), by id.</summary>
    public sealed class MediaStoreProvider : ContentProvider
    {
        static readonly List<string> files = new();
        /// <summary>Puts a picture in the store; answers its content URI.</summary>
        public static Android.Net.Uri Add(string path) { lock (files) { files.Add(path); return ContentUris.WithAppendedId(Android.Provider.MediaStore.Images.Media.ExternalContentUri, files.Count); } }
        static string PathOf(Android.Net.Uri uri) { var id = ContentUris.ParseId(uri); lock (files) return id > 0 && id <= files.Count ? files[(int)id - 1] : null; }
        public override bool OnCreate() => true;
        public override string GetType(Android.Net.Uri uri)
            => PathOf(uri) is string p ? Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(p).TrimStart('.').ToLowerInvariant()) : null;
        public override Android.OS.ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode)
            => PathOf(uri) is string p && System.IO.File.Exists(p) ? new Android.OS.ParcelFileDescriptor(p) : throw new Java.IO.FileNotFoundException(uri.ToString());
        /// <summary>
        /// Always null in this stub, unlike the device's media store, which answers a cursor over
        /// its rows.
        /// </summary>
        public override Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
        /// <summary>A picture an app saves: an empty file at the path it names, else under shared storage at its
        /// relative path and display name; answers its content URI, which the app then opens to write.</summary>
        public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            var path = values.GetAsString(Android.Provider.MediaStore.IMediaColumns.Data) ?? System.IO.Path.Combine(
                Android.OS.Environment.GetExternalStoragePublicDirectory(null).Path,
                values.GetAsString(Android.Provider.MediaStore.IMediaColumns.RelativePath) ?? Android.OS.Environment.DirectoryPictures,
                values.GetAsString(Android.Provider.MediaStore.IMediaColumns.DisplayName));
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            if (!System.IO.File.Exists(path)) System.IO.File.Create(path).Dispose();
            return Add(path);
        }
        /// <summary>
        /// Removes nothing and always answers 0, while the device's media store deletes the
        /// matching rows.
        /// </summary>
        public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs) => 0;
        public override int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs) => PathOf(uri) == null ? 0 : 1;
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
        /// <summary>
        /// A last segment that is not a number gives -1 here, where Android throws
        /// NumberFormatException. Android gives -1 only when the URI has no last segment.
        /// </summary>
        public static long ParseId(Android.Net.Uri contentUri) => long.TryParse(contentUri.ToString().Substring(contentUri.ToString().LastIndexOf('/') + 1), out var id) ? id : -1;
    }

    // Manifest declarations: read by the host runner to know the app's components.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public string Permission { get; set; }
        public string Process { get; set; }
        public bool DirectBootAware { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities) { Authorities = authorities; }
        public string[] Authorities { get; }
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool GrantUriPermissions { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    /// <summary>The "which" of a dialog's buttons, as AlertDialog.GetButton and click listeners take it.</summary>
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public interface IDialogInterfaceOnClickListener : IJavaObject { void OnClick(IDialogInterface dialog, int which); }
    public interface IDialogInterfaceOnCancelListener : IJavaObject { void OnCancel(IDialogInterface dialog); }
    public interface IDialogInterfaceOnDismissListener : IJavaObject { void OnDismiss(IDialogInterface dialog); }
    public interface IDialogInterfaceOnShowListener : IJavaObject { void OnShow(IDialogInterface dialog); }
    public interface IDialogInterfaceOnKeyListener : IJavaObject { bool OnKey(IDialogInterface dialog, Android.Views.Keycode keyCode, Android.Views.KeyEvent e); }

    public static class DialogInterface
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class DialogMultiChoiceClickEventArgs : DialogClickEventArgs
    {
        public DialogMultiChoiceClickEventArgs(int which, bool isChecked) : base(which) { IsChecked = isChecked; }
        public bool IsChecked { get; }
    }

    public class DialogKeyEventArgs : EventArgs
    {
        public DialogKeyEventArgs(bool handled, Android.Views.Keycode keyCode, Android.Views.KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
        public bool Handled { get; set; }
        public Android.Views.Keycode KeyCode { get; }
        public Android.Views.KeyEvent Event { get; }
    }
}

namespace Android.OS
{
    [Flags] public enum ParcelableWriteFlags { None = 0, ReturnValue = 1 }

    /// <summary>A parcel holds written values in order and reads them back in the same order.</summary>
    public sealed class Parcel : Java.Lang.Object
    {
        readonly List<object> values = new();
        int read;
        // Marshalled bytes hold text as text; other values (an intent) stay in the process and the
        // bytes name them, so the process that marshalled a parcel reads it back whole.
        static readonly List<object> kept = new();
        Parcel() { }
        public static Parcel Obtain() => new Parcel();
        public void Recycle() { values.Clear(); read = 0; }
        public void WriteValue(object v) => values.Add(v);
        public object ReadValue() => read < values.Count ? values[read++] : null;
        public string ReadString() => ReadValue() as string;
        /// <summary>
        /// Positions count values, not bytes as in Android, so a byte offset taken from Android
        /// code lands on the wrong value.
        /// </summary>
        public void SetDataPosition(int pos) => read = pos;
        public void Unmarshall(byte[] data, int offset, int length)
        {
            values.Clear(); read = 0;
            using var doc = System.Text.Json.JsonDocument.Parse(new ReadOnlyMemory<byte>(data, offset, length));
            foreach (var e in doc.RootElement.EnumerateArray())
                lock (kept) values.Add(e.ValueKind == System.Text.Json.JsonValueKind.Number ? kept[e.GetInt32()] : e.GetString());
        }
        public byte[] Marshall() => System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(values.ConvertAll(v => v is null or string ? v : Keep(v)));
        static object Keep(object v) { lock (kept) { kept.Add(v); return kept.Count - 1; } }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException() { }
        public FileNotFoundException(string message) : base(message) { }
    }
}
