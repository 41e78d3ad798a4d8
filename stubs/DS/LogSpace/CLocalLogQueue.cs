// Stand-in for the maker's common logging library (DS.LogSpace), written from the program's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace DS.LogSpace
{
    /// <summary>
    /// A log whose lines wait in a queue until its writer is notified; they are then appended to
    /// &lt;LogDirPath&gt;\&lt;LogFilePrefix&gt;_&lt;date&gt;[_n].log, one line each:
    /// time,level,thread,module,message[,file:line member].
    /// </summary>
    public class CLocalLogQueue : ILocalLog, INotifyLogWriter
    {
        private const int LV_ERR = 1;
        private const int LV_WARN = 2;
        private const int LV_INFO = 3;
        private const int LV_DEBUG = 4;
        private const int LV_TRACE = 5;
        private static readonly string[] LEVEL_NAMES = { "", "ERR", "WRN", "INF", "DBG", "TRC" };

        private const string DEFAULT_PATH = "Log";
        private const int DEFAULT_LEVEL = LV_INFO;
        private const int DEFAULT_PERIOD = 30;
        private const int DEFAULT_MAX_FILE_SIZE = 10240;

        private struct Entry
        {
            public DateTime Time;
            public string Text;
        }

        private readonly object m_lock = new object();
        private readonly object m_writeLock = new object();
        private readonly Queue<Entry> m_queue = new Queue<Entry>();
        private bool m_daily = true;
        private DateTime? m_fileStart;
        private bool m_stopped;
        private bool m_terminated;
        private ILocalLog m_errorLogger;
        private string m_deleteResult = "";

        public CLocalLogQueue(string name)
        {
            Name = name;
            LogDirPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DEFAULT_PATH);
            LogFilePrefix = name;
            LogLevel = DEFAULT_LEVEL;
            PeriodDays = DEFAULT_PERIOD;
            OutputExcInfo = true;
            MaxSizeLogFile = DEFAULT_MAX_FILE_SIZE;
        }

        public string Name { get; }
        public string LogDirPath { get; private set; }
        public int LogLevel { get; private set; }
        public int PeriodDays { get; private set; }
        public bool OutputSrcInfo { get; private set; }
        public bool OutputExcInfo { get; private set; }
        public string LogFilePrefix { get; private set; }
        public long MaxSizeLogFile { get; private set; }

        #region Settings
        public bool ReadFile(string dir, string file, string section, string appBinName, out string err)
        {
            err = "";
            try
            {
                var values = ReadIniSection(Path.Combine(dir, file), section);

                string path = GetValue(values, "PATH");
                LogDirPath = Path.GetFullPath(Path.Combine(dir, string.IsNullOrEmpty(path) ? DEFAULT_PATH : path));
                string prefix = GetValue(values, "LOG_NAME");
                LogFilePrefix = !string.IsNullOrEmpty(prefix) ? prefix
                    : string.IsNullOrEmpty(appBinName) ? section : appBinName + "_" + section;
                LogLevel = GetInt(values, "LEVEL", DEFAULT_LEVEL, ref err);
                PeriodDays = GetInt(values, "PERIOD", DEFAULT_PERIOD, ref err);
                OutputSrcInfo = GetInt(values, "SRC_INFO", 0, ref err) != 0;
                OutputExcInfo = GetInt(values, "EXC_INFO", 1, ref err) != 0;
                MaxSizeLogFile = GetInt(values, "MAX_FILE_SIZE", DEFAULT_MAX_FILE_SIZE, ref err);

                Directory.CreateDirectory(LogDirPath);
                DeleteOldFiles();
            }
            catch (Exception ex)
            {
                err += ex.Message;
            }
            return err.Length == 0;
        }

        public void SetDailyLogFile(bool daily)
        {
            lock (m_lock)
            {
                m_daily = daily;
                m_fileStart = null;
            }
        }

        public void SetErrorLogger(ILocalLog errorLogger)
        {
            m_errorLogger = ReferenceEquals(errorLogger, this) ? null : errorLogger;
        }

        public void StopLog()
        {
            lock (m_lock)
            {
                m_stopped = true;
            }
        }

        public void Terminate()
        {
            lock (m_lock)
            {
                m_terminated = true;
            }
            NotifyLogWriter();
        }

        public void GetDeleteResult(out string result)
        {
            lock (m_lock)
            {
                result = m_deleteResult;
                m_deleteResult = "";
            }
        }
        #endregion

        #region Lines
        public void Err(string module, Exception ex, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            string text = ex == null ? "(null)" : OutputExcInfo ? ex.ToString() : ex.Message;
            Add(LV_ERR, module, text, file, line, member);
            m_errorLogger?.Err(ErrorModule(module), ex, file, line, member);
        }

        public void Err(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            Add(LV_ERR, module, message, file, line, member);
            m_errorLogger?.Err(ErrorModule(module), message, file, line, member);
        }

        public void Warn(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            Add(LV_WARN, module, message, file, line, member);
        }

        public void Info(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            Add(LV_INFO, module, message, file, line, member);
        }

        public void Debug(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            Add(LV_DEBUG, module, message, file, line, member);
        }

        public void Trace(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
        {
            Add(LV_TRACE, module, message, file, line, member);
        }

        private string ErrorModule(string module)
        {
            return "[" + Name + "] " + module;
        }

        private void Add(int level, string module, string message, string file, int line, string member)
        {
            if (level > LogLevel)
            {
                return;
            }
            DateTime now = DateTime.Now;
            var sb = new StringBuilder();
            sb.Append(now.ToString("yyyy/MM/dd HH:mm:ss.fff")).Append(',')
              .Append(LEVEL_NAMES[level]).Append(',')
              .Append(Thread.CurrentThread.ManagedThreadId).Append(',')
              .Append(module).Append(',')
              .Append(message);
            if (OutputSrcInfo)
            {
                sb.Append(',').Append(Path.GetFileName(file ?? "")).Append(':').Append(line).Append(' ').Append(member);
            }
            lock (m_lock)
            {
                if (m_stopped || m_terminated)
                {
                    return;
                }
                m_queue.Enqueue(new Entry { Time = now, Text = sb.ToString() });
            }
        }
        #endregion

        #region Writer
        public void AddInterface(Action<INotifyLogWriter> register)
        {
            register?.Invoke(this);
        }

        public void NotifyLogWriter()
        {
            lock (m_writeLock)
            {
                Entry[] entries;
                lock (m_lock)
                {
                    entries = m_queue.ToArray();
                    m_queue.Clear();
                }
                if (entries.Length == 0)
                {
                    return;
                }

                Directory.CreateDirectory(LogDirPath);
                StreamWriter writer = null;
                string key = null;
                try
                {
                    foreach (var entry in entries)
                    {
                        string entryKey = FileKey(entry.Time);
                        if (writer == null || entryKey != key)
                        {
                            writer?.Dispose();
                            key = entryKey;
                            writer = new StreamWriter(NextFilePath(key), true, Encoding.UTF8);
                        }
                        writer.WriteLine(entry.Text);
                        writer.Flush();
                        if (0 < MaxSizeLogFile && MaxSizeLogFile * 1024 <= writer.BaseStream.Length)
                        {
                            // The next line opens the following numbered file.
                            writer.Dispose();
                            writer = null;
                        }
                    }
                }
                finally
                {
                    writer?.Dispose();
                }
            }
        }

        public void NotifyLogDelete()
        {
            DeleteOldFiles();
        }

        /// <summary>Date part of the file name: the day of the line, or the start of a non-daily log.</summary>
        private string FileKey(DateTime time)
        {
            lock (m_lock)
            {
                if (m_daily)
                {
                    return time.ToString("yyyyMMdd");
                }
                if (m_fileStart == null)
                {
                    m_fileStart = time;
                }
                return m_fileStart.Value.ToString("yyyyMMdd_HHmmss");
            }
        }

        /// <summary>First file of the key that is not full yet.</summary>
        private string NextFilePath(string key)
        {
            for (int seq = 0; ; seq++)
            {
                string path = Path.Combine(LogDirPath, LogFilePrefix + "_" + key + (seq == 0 ? "" : "_" + seq) + ".log");
                if (MaxSizeLogFile <= 0 || !File.Exists(path) || new FileInfo(path).Length < MaxSizeLogFile * 1024)
                {
                    return path;
                }
            }
        }

        private void DeleteOldFiles()
        {
            if (PeriodDays <= 0 || !Directory.Exists(LogDirPath))
            {
                return;
            }
            DateTime limit = DateTime.Now.Date.AddDays(-PeriodDays);
            int count = 0;
            var failed = new StringBuilder();
            foreach (string path in Directory.GetFiles(LogDirPath, LogFilePrefix + "_*.log"))
            {
                try
                {
                    if (File.GetLastWriteTime(path) < limit)
                    {
                        File.Delete(path);
                        count++;
                    }
                }
                catch (Exception ex)
                {
                    failed.Append(" failed: ").Append(Path.GetFileName(path)).Append(" (").Append(ex.Message).Append(')');
                }
            }
            string result = (count == 0 ? "" : count + " file(s) deleted") + failed;
            lock (m_lock)
            {
                m_deleteResult = result.Trim();
            }
        }
        #endregion

        #region INI
        private static Dictionary<string, string> ReadIniSection(string path, string section)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(path))
            {
                return values;
            }
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(path, Encoding.Default))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[')
                {
                    int end = line.IndexOf(']');
                    inSection = 0 < end && string.Equals(line.Substring(1, end - 1).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (!inSection || eq <= 0)
                {
                    continue;
                }
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();
                if (2 <= value.Length && value[0] == '"' && value[value.Length - 1] == '"')
                {
                    value = value.Substring(1, value.Length - 2);
                }
                if (!values.ContainsKey(key))
                {
                    values[key] = value;
                }
            }
            return values;
        }

        private static string GetValue(Dictionary<string, string> values, string key)
        {
            return values.TryGetValue(key, out string value) ? value : null;
        }

        private static int GetInt(Dictionary<string, string> values, string key, int def, ref string err)
        {
            string text = GetValue(values, key);
            if (string.IsNullOrEmpty(text))
            {
                return def;
            }
            if (int.TryParse(text, out int value))
            {
                return value;
            }
            err += key + "=" + text + " is not a number. ";
            return def;
        }
        #endregion
    }
}
