// Stands in for the Android host: Android.Database of Mono.Android (cursor over rows, content observer).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Database
{
    public interface ICursor : IJavaObject, ICloseable
    {
        int Count { get; }
        int Position { get; }
        bool IsClosed { get; }
        string[] GetColumnNames();
        int ColumnCount { get; }
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetColumnName(int columnIndex);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        double GetDouble(int columnIndex);
        float GetFloat(int columnIndex);
        byte[] GetBlob(int columnIndex);
        bool IsNull(int columnIndex);
        FieldType GetType(int columnIndex);
    }

    public interface ICloseable : IJavaObject { void Close(); }

    public enum FieldType { Null = 0, Integer = 1, Float = 2, String = 3, Blob = 4 }

    /// <summary>A cursor over rows kept in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        /// <summary>
        /// Nothing in this stub can add a row, so Count stays 0 and every move fails, unlike
        /// Android's MatrixCursor, which fills rows through addRow.
        /// </summary>
        readonly List<object[]> rows = new();
        public MatrixCursor(string[] columnNames) { columns = columnNames; }
        public int Count => rows.Count;
        public int Position { get; private set; } = -1;
        public bool IsClosed { get; private set; }
        public string[] GetColumnNames() => columns;
        public int ColumnCount => columns.Length;
        public bool MoveToFirst() => MoveToPosition(0);
        public bool MoveToNext() => MoveToPosition(Position + 1);
        public bool MoveToPosition(int position) { Position = Math.Clamp(position, -1, rows.Count); return position >= 0 && position < rows.Count; }
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        public int GetColumnIndexOrThrow(string columnName) { var i = GetColumnIndex(columnName); return i >= 0 ? i : throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist"); }
        public string GetColumnName(int columnIndex) => columns[columnIndex];
        object Cell(int i) => rows[Position][i];
        public string GetString(int i) => Cell(i)?.ToString();
        public int GetInt(int i) => Convert.ToInt32(Cell(i) ?? 0);
        public long GetLong(int i) => Convert.ToInt64(Cell(i) ?? 0L);
        public double GetDouble(int i) => Convert.ToDouble(Cell(i) ?? 0d);
        public float GetFloat(int i) => Convert.ToSingle(Cell(i) ?? 0f);
        public byte[] GetBlob(int i) => Cell(i) as byte[];
        public bool IsNull(int i) => Cell(i) == null;
        /// <summary>
        /// Android gives String for a value of any other type, while this stub gives Integer (for
        /// example for a bool).
        /// </summary>
        public FieldType GetType(int i) => Cell(i) switch { null => FieldType.Null, string => FieldType.String, byte[] => FieldType.Blob, double or float => FieldType.Float, _ => FieldType.Integer };
        public void Close() => IsClosed = true;
    }

    [Register("android/database/ContentObserver", DoNotGenerateAcw = true)]
    public abstract class ContentObserver : Java.Lang.Object
    {
        readonly Android.OS.Handler handler;
        protected ContentObserver(Android.OS.Handler handler) { this.handler = handler; }
        protected ContentObserver(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual bool DeliverSelfNotifications() => false;
        public virtual void OnChange(bool selfChange) { }
        public virtual void OnChange(bool selfChange, Android.Net.Uri uri) => OnChange(selfChange);

        public void DispatchChange(bool selfChange, Android.Net.Uri uri)
        {
            if (handler != null) handler.Post(() => OnChange(selfChange, uri));
            else OnChange(selfChange, uri);
        }
    }
}
