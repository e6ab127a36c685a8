// Stands in for the Android host: further Mono.Android types the app calls (animation drawable,
// shaders and blend filters, checked text view, storage stats, EXIF, Java file streams/channels).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    /// <summary>Frame animation: keeps its frames and whether it runs (frames advance on the main looper).</summary>
    public class AnimationDrawable : DrawableContainer
    {
        readonly List<(Drawable Frame, int Duration)> frames = new();
        int current, generation;
        public bool IsRunning { get; private set; }
        public bool OneShot { get; set; }
        public override Drawable Current => frames.Count == 0 ? null : frames[current].Frame;

        public void Start()
        {
            if (IsRunning || frames.Count == 0) return;
            IsRunning = true;
            Schedule(++generation);
        }

        void Schedule(int g) => new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(() =>
        {
            if (g != generation || !IsRunning) return;
            if (current + 1 >= frames.Count && OneShot) { IsRunning = false; return; }
            current = (current + 1) % frames.Count;
            InvalidateSelf();
            Schedule(g);
        }, frames[current].Duration);

        public void Stop() { IsRunning = false; generation++; }
        public void AddFrame(Drawable frame, int duration) => frames.Add((frame, duration));
        public int NumberOfFrames => frames.Count;
    }

    public class DrawableContainer : Drawable
    {
        public virtual Drawable Current => null;
        public override void Draw(Canvas canvas) { var d = Current; if (d != null) { d.Bounds = Bounds; d.Draw(canvas); } }
    }
}

namespace Android.Graphics
{
    public class BitmapShader : Shader
    {
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY) { Bitmap = bitmap; TileX = tileX; TileY = tileY; }
        public Bitmap Bitmap { get; }
        public TileMode TileX { get; }
        public TileMode TileY { get; }
        public Matrix LocalMatrix { get; private set; } = new Matrix();
        public void SetLocalMatrix(Matrix localM) => LocalMatrix = new Matrix(localM);
    }

    public class LinearGradient : Shader
    {
        /// <summary>
        /// Both constructors ignore their arguments in this stub, so the gradient keeps no points
        /// or colors, unlike Android's LinearGradient, which shades with them.
        /// </summary>
        public LinearGradient(float x0, float y0, float x1, float y1, int color0, int color1, TileMode tile) { }
        public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile) { }
    }

    /// <summary>
    /// Holds only some of Android's BlendMode values; Android's also has modes such as ColorDodge,
    /// Difference and Hue.
    /// </summary>
    public enum BlendMode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Plus, Modulate, Screen, Overlay, Darken, Lighten, Multiply }

    public class BlendModeColorFilter : ColorFilter
    {
        public BlendModeColorFilter(int color, BlendMode mode) { Color = color; Mode = mode; }
        public BlendModeColorFilter(Color color, BlendMode mode) : this(color.ToArgb(), mode) { }
        public int Color { get; }
        public BlendMode Mode { get; }
    }
}

namespace Android.Widget
{
    public class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        protected CheckedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
        public Content.Res.ColorStateList CheckMarkTintList { get; set; }
    }
}

namespace Android.Text
{
    /// <summary>The text clipboard, over the host's clipboard service.</summary>
    public class ClipboardManager : Java.Lang.Object
    {
        public static Android.Content.ClipboardManager FromContext(Context context) => (Android.Content.ClipboardManager)context.GetSystemService(Context.ClipboardService);
    }
}

namespace Android.OS
{
    public class RemoteException : Android.Util.AndroidException
    {
        public RemoteException() { }
        public RemoteException(string message) : base(message) { }
    }

    public class DeadObjectException : RemoteException
    {
        public DeadObjectException() { }
        public DeadObjectException(string message) : base(message) { }
    }

    /// <summary>Space on the host's drive that holds the path.</summary>
    public class StatFs : Java.Lang.Object
    {
        readonly System.IO.DriveInfo drive;
        public StatFs(string path) { drive = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(path)) ?? "/"); }
        public long AvailableBytes => drive.AvailableFreeSpace;
        public long TotalBytes => drive.TotalSize;
        /// <summary>
        /// Fixed at 4096 in this stub, while Android reports the block size of the file system that
        /// holds the path.
        /// </summary>
        public long BlockSizeLong => 4096;
    }
}

namespace Android.Media
{
    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }

    /// <summary>EXIF tags of an image file. The host's images carry none, so every tag answers its default.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly Dictionary<string, string> tags = new();
        public ExifInterface(string filename) { if (!System.IO.File.Exists(filename)) throw new Java.IO.FileNotFoundException(filename); }
        public ExifInterface(Java.IO.FileDescriptor fileDescriptor) { }
        public ExifInterface(System.IO.Stream inputStream) { }
        public string GetAttribute(string tag) => tags.TryGetValue(tag, out var v) ? v : null;
        public int GetAttributeInt(string tag, int defaultValue) => int.TryParse(GetAttribute(tag), out var v) ? v : defaultValue;
    }
}

namespace Java.IO
{
    public class InputStream : Java.Lang.Object
    {
        protected InputStream() { }
        public virtual void Close() { }
    }

    public class OutputStream : Java.Lang.Object
    {
        protected OutputStream() { }
        public virtual void Close() { }
    }

    public class FileInputStream : InputStream
    {
        public FileInputStream(FileDescriptor fd) { Channel = new Java.Nio.Channels.FileChannel(fd.Path, false, false); }
        public FileInputStream(string name) { Channel = new Java.Nio.Channels.FileChannel(name, false, false); }
        public FileInputStream(File file) : this(file.Path) { }
        public Java.Nio.Channels.FileChannel Channel { get; }
        public override void Close() => Channel.Close();
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(string name, bool append) { Channel = new Java.Nio.Channels.FileChannel(name, true, append); }
        public FileOutputStream(string name) : this(name, false) { }
        public FileOutputStream(File file) : this(file.Path, false) { }
        public FileOutputStream(FileDescriptor fdObj) : this(fdObj.Path, false) { }
        public Java.Nio.Channels.FileChannel Channel { get; }
        public override void Close() => Channel.Close();
    }
}

namespace Java.Nio.Channels
{
    public interface IChannel : IJavaObject { bool IsOpen { get; } void Close(); }
    public interface IReadableByteChannel : IChannel { }
    public interface IWritableByteChannel : IChannel { }

    /// <summary>A channel over a host file: copies between channels move bytes.</summary>
    public class FileChannel : Spi.AbstractInterruptibleChannel, IReadableByteChannel, IWritableByteChannel
    {
        readonly System.IO.FileStream stream;
        internal FileChannel(string path, bool write, bool append)
        {
            stream = write ? new System.IO.FileStream(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write)
                           : new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        }
        internal System.IO.FileStream Stream => stream;
        public long Size() => stream.Length;
        public long Position() => stream.Position;

        /// <summary>
        /// Unlike Java's FileChannel, this stub copies only from another FileChannel and answers 0
        /// for any other source; it also moves this channel's position to position plus the bytes
        /// copied, where Java leaves it unchanged.
        /// </summary>
        public long TransferFrom(IReadableByteChannel src, long position, long count)
        {
            if (src is not FileChannel f) return 0;
            stream.Position = position;
            var buffer = new byte[81920];
            long done = 0;
            while (done < count)
            {
                int n = f.stream.Read(buffer, 0, (int)Math.Min(buffer.Length, count - done));
                if (n <= 0) break;
                stream.Write(buffer, 0, n);
                done += n;
            }
            return done;
        }

        protected override void ImplCloseChannel() => stream.Dispose();
    }
}

namespace Java.Nio.Channels.Spi
{
    public abstract class AbstractInterruptibleChannel : Java.Lang.Object
    {
        public bool IsOpen { get; private set; } = true;
        public void Close() { if (!IsOpen) return; IsOpen = false; ImplCloseChannel(); }
        protected abstract void ImplCloseChannel();
    }
}

namespace AndroidX.RecyclerView.Widget
{
    using Android.Graphics;
    using Android.Views;

    /// <summary>A divider between items: the divider drawable's size is the item offset.</summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0, Vertical = 1;
        public DividerItemDecoration(Context context, int orientation) { Orientation = orientation; }
        public int Orientation { get; set; }
        /// <summary>
        /// Never set in this stub, whose constructor ignores the context, so GetItemOffsets always
        /// gives an empty rectangle; AndroidX's constructor takes the theme's list divider
        /// drawable.
        /// </summary>
        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }
        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            if (Drawable == null) { outRect.Set(0, 0, 0, 0); return; }
            if (Orientation == Vertical) outRect.Set(0, 0, 0, Math.Max(0, Drawable.IntrinsicHeight));
            else outRect.Set(0, 0, Math.Max(0, Drawable.IntrinsicWidth), 0);
        }
    }

    /// <summary>Snapping to items; the host runner settles scrolls, so it only keeps its recycler view.</summary>
    public abstract class SnapHelper : RecyclerView.OnFlingListener
    {
        public RecyclerView RecyclerView { get; private set; }
        public virtual void AttachToRecyclerView(RecyclerView recyclerView) => RecyclerView = recyclerView;
        public abstract View FindSnapView(RecyclerView.LayoutManager layoutManager);
        public override bool OnFling(int velocityX, int velocityY) => false;
    }

    public class LinearSnapHelper : SnapHelper
    {
        /// <summary>
        /// Snaps to the first visible item in this stub, where AndroidX's LinearSnapHelper picks
        /// the child whose center lies nearest the recycler view's center.
        /// </summary>
        public override View FindSnapView(RecyclerView.LayoutManager layoutManager)
            => layoutManager is LinearLayoutManager l && l.FindFirstVisibleItemPosition() is int p && p >= 0 ? l.FindViewByPosition(p) : null;
    }

    public class PagerSnapHelper : LinearSnapHelper { }

    public partial class RecyclerView
    {
        public abstract class OnFlingListener : Java.Lang.Object
        {
            public abstract bool OnFling(int velocityX, int velocityY);
        }
    }
}

namespace Android.OS
{
    public abstract class BaseBundle : Java.Lang.Object
    {
        public abstract bool ContainsKey(string key);
    }
}
