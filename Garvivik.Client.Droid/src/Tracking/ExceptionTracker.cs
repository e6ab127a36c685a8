using System;
using System.Diagnostics;
using System.Text;

namespace Garvivik.Client.Droid.Tracking
{
    /// <summary>
    /// Memory figures of the process, appended to the device status of a problem report.
    /// </summary>
    public static class ExceptionTracker
    {
        /// <summary>
        /// The managed heap and the process's memory, one figure a line, in KiB.
        /// </summary>
        public static string GetFormattedMemoryInfo()
        {
            var gc = GC.GetGCMemoryInfo();
            using var process = Process.GetCurrentProcess();
            return new StringBuilder()
                .Append("Memory.ManagedHeap: ").Append(GC.GetTotalMemory(false) / 1024).AppendLine(" KiB")
                .Append("Memory.ManagedHeapCommitted: ").Append(gc.TotalCommittedBytes / 1024).AppendLine(" KiB")
                .Append("Memory.TotalAvailable: ").Append(gc.TotalAvailableMemoryBytes / 1024).AppendLine(" KiB")
                .Append("Memory.ProcessWorkingSet: ").Append(process.WorkingSet64 / 1024).AppendLine(" KiB")
                .Append("Memory.ProcessPrivate: ").Append(process.PrivateMemorySize64 / 1024).Append(" KiB")
                .ToString();
        }
    }
}
