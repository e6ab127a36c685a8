/*
 * Collects log entries in memory and writes them to one file per run. Fatal, Error, Warn, Info and
 * Assert each build a LogEntry that carries the caller's file, member and line. Log numbers the
 * entry and passes it to the _log delegate, whose default handler adds it to a bounded buffer.
 * FlushLog appends to disk only entries newer than the last flushed id. It runs when more than
 * half the buffer is unflushed, after any Fatal entry, or when called directly. Code that needs
 * both locks takes _fileGate before _entryGate, and both are held while handlers run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using JetBrains.Annotations;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Serialization;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client
{
    public static class Logger
    {
        /// <summary>
        /// Glyph placed before each entry's text by ToString and ToSplittedStrings; Native has no
        /// glyph and gets an empty string.
        /// </summary>
        private static readonly Dictionary<LogLevel, string> _levelChars = new Dictionary<LogLevel, string>
        {
            [LogLevel.Fatal] = "𝙵",
            [LogLevel.Error] = "𝙴",
            [LogLevel.Warn] = "𝚆",
            [LogLevel.Info] = "𝙸",
            [LogLevel.Debug] = "𝙳",
        };

        /// <summary>
        /// Set once, when the class is first used, from the UTC+9 clock down to millionths of a
        /// second, so every flush of a run appends to the same file.
        /// </summary>
        private static readonly string _logName = $"{JstNow():yyyyMMdd-HHmmss-ffffff}";
        private static FilePath LogFile => GarvivikApplication.Current.Directories.GetLog($"{_logName}.log");
        private static int _bufferSize = 1000;
        /// <summary>
        /// Newest entries sit at the end, in rising SerialId order; Buffer hands out this live
        /// list, not a copy.
        /// </summary>
        private static readonly List<LogEntry> _buffer = new List<LogEntry>();
        public static IReadOnlyList<LogEntry> Buffer => _buffer;
        public static int BufferSize => _bufferSize;

        /// <summary>
        /// _fileGate guards the log file, and _entryGate guards the buffer and the flushed id;
        /// taking them in one fixed order keeps Log and FlushLog from blocking each other for good.
        /// </summary>
        private static readonly object _fileGate = new object();
        private static readonly object _entryGate = new object();

        /// <summary>
        /// Builds the text for the exception overloads: an optional header line, then the
        /// exception's own ToString with its frames reshaped by PreprocessStackTrace.
        /// </summary>
        public static string StringifyException(string header, Exception exception)
        {
            var stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(header)) stringBuilder.AppendLine(header);
            stringBuilder.Append(PreprocessStackTrace(exception.ToString()));
            // When the exception has no StackTrace, reads a non-public captured_traces field by
            // reflection; if the runtime lacks that field, GetField gives null and nothing more is
            // appended.
            if (string.IsNullOrEmpty(exception.StackTrace) &&
                typeof(Exception).GetField("captured_traces", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(exception) is System.Diagnostics.StackTrace[] captured)
            {
                stringBuilder.Append(Environment.NewLine + captured.Select(x => "[from captured_traces]" + Environment.NewLine + PreprocessStackTrace(x.ToString())).JoinString(Environment.NewLine));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Fatal always takes an exception; the message, if any, becomes the first line, and Log
        /// flushes the file right after.
        /// </summary>
        public static void Fatal(Exception exception, string message = null,
            [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Log(new LogEntry(LogLevel.Fatal, StringifyException(message, exception), callerFilePath, callerMemberName, callerLineNumber));
        }

        public static void Error(string message,
            [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Log(new LogEntry(LogLevel.Error, message, callerFilePath, callerMemberName, callerLineNumber));
        }

        public static void Error(Exception exception, string message = null,
            [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Log(new LogEntry(LogLevel.Error, StringifyException(message, exception), callerFilePath, callerMemberName, callerLineNumber));
        }

        public static void Warn(string message,
            [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Log(new LogEntry(LogLevel.Warn, message, callerFilePath, callerMemberName, callerLineNumber));
        }

        public static void Warn(Exception exception, string message = null,
            [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Log(new LogEntry(LogLevel.Warn, StringifyException(message, exception), callerFilePath, callerMemberName, callerLineNumber));
        }

        public static void Info(string message,
            [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Log(new LogEntry(LogLevel.Info, message, callerFilePath, callerMemberName, callerLineNumber));
        }

        /// <summary>
        /// The attributes let analysis tools assume the condition holds after the call; at runtime
        /// a false condition only logs an Error entry and returns normally.
        /// </summary>
        [AssertionMethod]
        public static void Assert([AssertionCondition(AssertionConditionType.IS_TRUE)]bool condition, string message = "",
            [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            if (condition) return;
            var entry = new LogEntry(LogLevel.Error, message, callerFilePath, callerMemberName, callerLineNumber);
            // Without a message, the text names the place, such as Logger.FlushLog, taken from
            // GetLocationString.
            if (string.IsNullOrEmpty(message)) entry.Message = $"Assertion failed at: {entry.GetLocationString()}";
            // The current stack is appended after construction, so it skips the constructor's Trim
            // and includes the frames of Assert itself.
            entry.Message += Environment.NewLine + Environment.StackTrace;
            Log(entry);
        }

        public static void Log(LogEntry entry)
        {
            lock (_fileGate)
            lock (_entryGate)
            {
                // Numbered here, under the same lock that adds it to the buffer, so ids rise in
                // buffer order.
                entry.SerialId = LogEntry.NextSerialId();
                // Runs every registered handler; a delegate chain stops at the first handler that
                // throws, so later handlers miss that entry, and the failure goes only to the
                // console.
                try { _log(entry); }
                catch (Exception e) { Console.WriteLine($"[Logger] FAILED TO LOG: {e}"); }
            }

            // Outside both locks; FlushLog takes them again, so a Fatal entry reaches disk even
            // when the buffer threshold was not met.
            if (entry.Level == LogLevel.Fatal)
            {
                try { FlushLog(); }
                catch (Exception e) { Console.WriteLine($"[Logger] FAILED TO FLUSH LOG: {e}"); }
            }
        }

        /// <summary>
        /// SerialId of the newest entry already written to the file, 0 before the first flush;
        /// LogDefault compares new ids against it to decide when to flush.
        /// </summary>
        private static ulong _lastFlushedId;

        /// <summary>
        /// Adds a handler after LogDefault in the chain; it runs inside both locks, once for every
        /// logged entry.
        /// </summary>
        public static void Register(Action<LogEntry> action)
        {
            _log += action;
        }

        /// <summary>
        /// Appends unflushed entries to this run's file and records the newest buffered id as
        /// flushed.
        /// </summary>
        public static void FlushLog()
        {
            lock (_fileGate)
            {
                var logFile = LogFile;
                // Only before the first write of a run: older .log files are pruned by creation
                // time, newest first, keeping 30, so with the new file at most 31 remain.
                if (!logFile.Exists())
                {
                    foreach (var file in GarvivikApplication.Current.Directories.Logs.EnumerateFiles("*.log").OrderByDescending(x => x.GetCreationTime()).Skip(30))
                        file.AsDestructive().Delete();
                }
                LogEntry[] entries;
                lock (_entryGate)
                {
                    var lastFlushedId = _lastFlushedId;
                    // Ids rise in buffer order, so SkipWhile drops exactly the written prefix:
                    // with ids 121..620 buffered and 500 last flushed, it writes 501..620 and
                    // records 620.
                    _lastFlushedId = Buffer.LastOrDefault()?.SerialId ?? 0;
                    entries = Buffer.SkipWhile(x => x.SerialId <= lastFlushedId).ToArray();
                }
                // _fileGate is still held here, so two flushes cannot interleave their lines or
                // write the same entry twice.
                logFile.AsDestructive().Append(entries.Select(x => Serializer.SerializeForLog(x)));
            }
        }

        /// <summary>
        /// Reads the whole current log file under _fileGate, so it never sees a half-finished
        /// append; entries that are still only in the buffer are not included.
        /// </summary>
        public static byte[] GetCurrentBytes()
        {
            lock (_fileGate)
            {
                return LogFile.ReadAllBytes();
            }
        }

        /// <summary>
        /// Default handler, called from Log with both locks held; its call to FlushLog takes them
        /// again, which works because C# lock is reentrant on the same thread.
        /// </summary>
        private static void LogDefault(LogEntry entry)
        {
            // A BufferSize of zero or less turns off buffering, and with it every write this
            // handler would trigger.
            if (BufferSize <= 0) return;
            _buffer.Add(entry);
            // Flushes once more than half the buffer is unflushed: with BufferSize 1000 and last
            // flushed id 0, entry 501 triggers it, since 501 - 0 > 500.
            if (entry.SerialId - _lastFlushedId > (ulong)BufferSize / 2) FlushLog();
            // Drops the oldest entries, so at most BufferSize remain.
            if (Buffer.Count > BufferSize)
                _buffer.RemoveRange(0, Buffer.Count - BufferSize);
        }

        private static Action<LogEntry> _log = LogDefault;

        /// <summary>
        /// Fixed UTC+9 offset for timestamps and the file name, independent of the device's time
        /// zone.
        /// </summary>
        private static DateTimeOffset JstNow() => DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(9.0));

        /// <summary>
        /// Rewrites a stack trace line by line: frames of the form '  at Method in File' get
        /// compact parameter types and shorter file paths, and other lines are only trimmed at the
        /// end, which also removes the \r of CRLF text.
        /// </summary>
        internal static string PreprocessStackTrace(string st)
        {
            return st.Split('\n').Select(x =>
            {
                x = x.TrimEnd();
                if (!x.StartsWith("  at "))
                    return x;
                var m1 = System.Text.RegularExpressions.Regex.Match(x, @"  at (.+) in (.+)");
                if (!m1.Success)
                    return x;
                var methodName = m1.Groups[1].Value;
                var fileName = m1.Groups[2].Value;
                // Matches frames with parameters and an IL offset: after the type names below are
                // replaced, 'Foo.Bar (System.Int32 x) [0x0001a]' becomes 'Foo.Bar(int x)', and the
                // offset is dropped.
                var m2 = System.Text.RegularExpressions.Regex.Match(methodName, @"(.+)\W+\((.*)\)\W+(\[0x[\da-f]+\])");
                if (m2.Success)
                {
                    var methodName2 = m2.Groups[1].Value;
                    var parameters = m2.Groups[2].Value.Replace("System.Boolean", "bool").Replace("System.Byte", "byte").Replace("System.Char", "char").Replace("System.Decimal", "decimal")
                        .Replace("System.Double", "double").Replace("System.Int16", "short").Replace("System.Int32", "int").Replace("System.Int64", "long").Replace("System.Single", "float")
                        .Replace("System.String", "string").Replace("System.UInt16", "ushort").Replace("System.UInt32", "uint").Replace("System.UInt64", "ulong")
                        .Replace("System.Object", "object").Replace("System.IntPtr", "IntPtr");
                    methodName = $"{methodName2}({parameters})";
                }
                // A file part wrapped in '<' and '>:0' carries no location, so the ' in' part is
                // left out.
                if (fileName.StartsWith("<") && fileName.EndsWith(">:0"))
                {
                    fileName = null;
                }
                else
                {
                    fileName = fileName.Replace('\\', '/');
                    // Known prefixes become literal placeholders, since Regex.Replace keeps ${...}
                    // as text when no group of that name exists. Order matters: the next two
                    // patterns only match after this one has produced ${Xamarin.iOS}.
                    fileName = System.Text.RegularExpressions.Regex.Replace(fileName, @"^/Library/Frameworks/Xamarin\.iOS\.framework/Versions/[\d\.]+/src/Xamarin.iOS", @"${Xamarin.iOS}");
                    fileName = System.Text.RegularExpressions.Regex.Replace(fileName, @"^\${Xamarin\.iOS}/mcs/class/referencesource", @"${ReferenceSource}");
                    fileName = System.Text.RegularExpressions.Regex.Replace(fileName, @"^\${Xamarin.iOS}/external/corefx", @"${CoreFx}");
                    fileName = System.Text.RegularExpressions.Regex.Replace(fileName, @"^/Users/builder/jenkins/workspace/xamarin-macios/xamarin-macios", @"${Xamarin-Macios}");
                    // Any path up to /src/Garvivik is cut to ${Yeso}/src/Garvivik, whatever folder
                    // the build ran in.
                    fileName = System.Text.RegularExpressions.Regex.Replace(fileName, @"^.+/src/Garvivik", @"${Yeso}/src/Garvivik");
                }
                // Frames whose method starts with Garvivik and whose file is under ${Yeso} get a
                // capital 'At', which sets them apart from library frames.
                if (methodName.StartsWith("Garvivik") && fileName != null && fileName.StartsWith("${Yeso}"))
                    return $"  At {methodName} in {fileName}";
                return $"  at {methodName}" + (fileName == null ? "" : $" in {fileName}");
            }).JoinString(Environment.NewLine);
        }

        /// <summary>
        /// One log record: Log sets SerialId, the constructor sets the rest, and Message may be
        /// changed afterwards, as Assert does.
        /// </summary>
        public class LogEntry
        {
            /// <summary>
            /// Starts at 1 so that no entry has id 0, the initial _lastFlushedId; ids are taken in
            /// Log under _entryGate.
            /// </summary>
            private static ulong _lastSerialId = 1;

            internal static ulong NextSerialId() => _lastSerialId++;

            public ulong SerialId { get; set; }
            public DateTimeOffset Timestamp { get; set; }
            public LogLevel Level { get; set; }
            public string Path { get; set; }
            public int LineNumber { get; set; }
            public string MemberName { get; set; }
            public string Message { get; set; }

            public LogEntry(LogLevel level, string message, [CallerFilePath] string callerFilePath = "",
                [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumberNumber = 0)
            {
                Timestamp = JstNow();
                Level = level;
                // A null message becomes empty, and surrounding whitespace is removed.
                Message = message?.Trim() ?? string.Empty;
                Path = NormalizePath(callerFilePath);
                LineNumber = lineNumberNumber;
                MemberName = memberName;
            }

            private static string NormalizePath(string path)
            {
                if (string.IsNullOrEmpty(path))
                    return "";
                path = path.Replace('\\', '/');
                // Keeps the path from "Garvivik.Client" onward; if that text is missing, IndexOf
                // is -1 and nothing is removed.
                path = path.Remove(0, path.IndexOf("/Garvivik.Client") + 1);
                // Drops the last three characters, which for a C# source path are '.cs':
                // /w/Garvivik.Client/src/Logger.cs becomes Garvivik.Client/src/Logger.
                return path.Remove(path.Length - 3);
            }

            /// <summary>
            /// The file name without folders, plus the member, e.g. Logger.FlushLog; null when no
            /// path was recorded.
            /// </summary>
            public string GetLocationString()
            {
                if (string.IsNullOrEmpty(Path))
                    return null;
                var sb = new StringBuilder(Path.Substring(Path.LastIndexOf('/') + 1));
                if (!string.IsNullOrEmpty(MemberName))
                {
                    sb.Append('.');
                    sb.Append(MemberName);
                }
                return sb.ToString();
            }

            /// <summary>
            /// The glyph, then '[location] ' or a single space, then the message, e.g.
            /// '𝙸[Logger.FlushLog] text'.
            /// </summary>
            public override string ToString()
            {
                var location = GetLocationString();
                return $"{_levelChars.GetValueOrDefault(Level, "")}{(location == null ? " " : $"[{location}] ")}{Message}";
            }

            /// <summary>
            /// Splits the ToString text for a byte-limited sink: pieces after the first start with
            /// the level glyph and «…», and every piece but the last ends with «…».
            /// </summary>
            public IEnumerable<string> ToSplittedStrings(int limitBytes)
            {
                var str = ToString();
                // Characters per piece: a UTF-16 char takes at most 3 UTF-8 bytes, so limitBytes /
                // 4 chars stays below the limit. limitBytes must be at least 4 for this to be
                // positive.
                var limitChars = limitBytes / 4;
                if (Encoding.UTF8.GetByteCount(str) <= limitBytes)
                    return new[] { str };
                // Ceiling division: limitBytes 100 gives 25 chars, so a 60-char text over 100
                // bytes becomes 3 pieces of 25, 25 and 10 chars.
                var count = (str.Length + limitChars - 1) / limitChars;
                return Enumerable.Range(0, count).Select(i =>
                    (i == 0 ? "" : _levelChars.GetValueOrDefault(Level, "") + "«…»") + str.Substring(i * limitChars, Math.Min(str.Length - i * limitChars, limitChars)) + (i == count - 1 ? "" : "«…»"));
            }
        }

        /// <summary>
        /// Ordered from most to least severe; Native has neither a glyph nor a helper method here.
        /// </summary>
        public enum LogLevel
        {
            Fatal,
            Error,
            Warn,
            Info,
            Debug,
            Native,
        }
    }
}
