// Stand-in for the maker's common logging library (DS.LogSpace), written from the program's callers.
using System;

namespace DS.LogSpace
{
    /// <summary>
    /// The writing side of a log: whoever drives the logs calls these from its own loop.
    /// </summary>
    public interface INotifyLogWriter
    {
        /// <summary>Hands this writer to <paramref name="register"/>, which keeps it to notify later.</summary>
        void AddInterface(Action<INotifyLogWriter> register);

        /// <summary>Writes the queued lines to the log file.</summary>
        void NotifyLogWriter();

        /// <summary>Deletes the log files older than the period.</summary>
        void NotifyLogDelete();
    }
}
