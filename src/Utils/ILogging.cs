/*
 * Defines the logging calls that the services make on method entry and exit, on each outcome, and
 * on caught exceptions. Log defaults to Information and LogError defaults to Error.
 */
using System.Diagnostics;
using System.Reflection;

namespace AlvaRen.Utils
{
    public interface ILogging
    {
        void ClearLogs();
        void Log(MethodBase mthd, string msg, EventLogEntryType lvl = EventLogEntryType.Information);
        void Log(string msg, EventLogEntryType lvl = EventLogEntryType.Information);
        void LogError(MethodBase mthd, System.Exception e, EventLogEntryType lvl = EventLogEntryType.Error);
        void LogError(MethodBase mthd, string msg, EventLogEntryType lvl = EventLogEntryType.Error);
        /// <summary>
        /// Used for the Entering and Leaving markers wrapped around each method.
        /// </summary>
        void Trace(MethodBase mthd, string msg);
        void LogFailure(MethodBase mthd, string msg);
        void LogSuccess(MethodBase mthd, string msg);
    }
}
