// Stand-in for the maker's common logging library (DS.LogSpace), written from the program's callers.
using System;
using System.Runtime.CompilerServices;

namespace DS.LogSpace
{
    /// <summary>
    /// One named log. Lines are queued by the level methods and written to dated files in
    /// <see cref="LogDirPath"/> by the log's writer (see <see cref="INotifyLogWriter"/>).
    /// </summary>
    public interface ILocalLog
    {
        /// <summary>Name of the log; also the section read from the settings file.</summary>
        string Name { get; }

        /// <summary>Folder the log files are written to (PATH).</summary>
        string LogDirPath { get; }

        /// <summary>Highest level written (LEVEL): 1 error, 2 warning, 3 info, 4 debug, 5 trace.</summary>
        int LogLevel { get; }

        /// <summary>Days a log file is kept (PERIOD); 0 keeps every file.</summary>
        int PeriodDays { get; }

        /// <summary>Whether each line carries the calling file, line and member (SRC_INFO).</summary>
        bool OutputSrcInfo { get; }

        /// <summary>Whether an exception is written with its type and stack trace (EXC_INFO).</summary>
        bool OutputExcInfo { get; }

        /// <summary>Start of every log file name (LOG_NAME).</summary>
        string LogFilePrefix { get; }

        /// <summary>Size in kilobytes after which a new file is started (MAX_FILE_SIZE); 0 is no limit.</summary>
        long MaxSizeLogFile { get; }

        /// <summary>
        /// Reads the settings of this log from the section <paramref name="section"/> of the INI file
        /// <paramref name="dir"/>\<paramref name="file"/>, creates the log folder and deletes the files
        /// older than the period. A missing file or key leaves the default.
        /// </summary>
        bool ReadFile(string dir, string file, string section, string appBinName, out string err);

        /// <summary>true: one file a day; false: one file from the first line written on.</summary>
        void SetDailyLogFile(bool daily);

        /// <summary>Result of the last deletion of old files ("" when nothing was deleted); read once.</summary>
        void GetDeleteResult(out string result);

        /// <summary>Log that also gets every error line of this one (null for none).</summary>
        void SetErrorLogger(ILocalLog errorLogger);

        /// <summary>Stops taking lines.</summary>
        void StopLog();

        /// <summary>Writes what is queued and takes no more lines.</summary>
        void Terminate();

        void Err(string module, Exception ex, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "");
        void Err(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "");
        void Warn(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "");
        void Info(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "");
        void Debug(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "");
        void Trace(string module, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "");
    }
}
