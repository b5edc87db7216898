/*
 * Writes each message to a Windows event log and to a daily text file in LogSettings.LogPath. The
 * level-specific wrappers all lead into Log(string, level). The EventLog, event id and file lock
 * are static, so every instance and LogStartupError share them, and the last to set the source and
 * log name decides where entries go. Trace entries appear only when LogSettings.Tracing is on.
 * Errors inside the logging path are caught and passed to ErrorEventLog, which writes only to the
 * event log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace AlvaRen.Utils
{
    public class Logging : ILogging
    {
        #region Constants and Properties

        private const string _date_format = "yyyy-MM-dd";
        private const string _time_format = "HH:mm:ss.ffff";

        protected Config.IConfigSettings _cnfg { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// _cnfg must be set first, because the Trace call at the end reads LogSettings.Tracing
        /// through it.
        /// </summary>
        public Logging(Config.IConfigSettings cnfg, EventLog eLog = null)
        {
            _cnfg = cnfg;

            if (eLog == null) { eLog = new EventLog(); }
            _eLog = eLog;

            // The event source is registered under EventLogName once; later runs find it and skip
            // creation.
            if (!EventLog.SourceExists(_cnfg.LogSettings.Source))
            {
                EventLog.CreateEventSource(_cnfg.LogSettings.Source, _cnfg.LogSettings.EventLogName);
            }

            _eLog.Source = _cnfg.LogSettings.Source;
            _eLog.Log = _cnfg.LogSettings.EventLogName;

            Trace(MethodBase.GetCurrentMethod(), "Created: Logging");
        }

        #endregion

        #region Log Startup Error

        /// <summary>
        /// Usable before a Logging instance exists, since it needs only LogSettings. It replaces
        /// the shared static EventLog too.
        /// </summary>
        public static void LogStartupError(Config.LogSettings cnfg, string msg, EventLog eLog = null)
        {
            if (eLog == null) { eLog = new EventLog(); }
            _eLog = eLog;

            if (!EventLog.SourceExists(cnfg.Source))
            {
                EventLog.CreateEventSource(cnfg.Source, cnfg.EventLogName);
            }

            _eLog.Source = cnfg.Source;
            _eLog.Log = cnfg.EventLogName;

            _eLog.WriteEntry(msg, EventLogEntryType.Error);
        }

        #endregion

        #region Clear Log Routine

        /// <summary>
        /// Age is the whole number of days since creation. With LogAge 30, a file created 30 days
        /// and 2 hours ago has age 30 and is deleted; LogAge 0 deletes every .txt file, including
        /// today's.
        /// </summary>
        public void ClearLogs()
        {
            try
            {
                Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);

                FileUtils.IterateDir(this, _cnfg.LogSettings.LogPath, "*.txt", f =>
                {
                    var age = DateTime.Now.Subtract(File.GetCreationTime(f)).Days;

                    Trace(MethodBase.GetCurrentMethod(), $"{f} Days: {age}");

                    if (age >= _cnfg.LogSettings.LogAge)
                    {
                        Trace(MethodBase.GetCurrentMethod(), "Deleting: " + f);

                        File.Delete(f);

                        Trace(MethodBase.GetCurrentMethod(), "Deleted: " + f);
                    }

                });

                Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
        }

        #endregion

        #region Event ID logging

        /// <summary>
        /// Shared by all instances and tasks; it holds the last id taken from a task.
        /// </summary>
        public static int EventID { get => m_eId; set => m_eId = value; }

        #endregion

        #region Logging Methods

        #region Basic Logging

        public void Log(MethodBase mthd, string msg, EventLogEntryType lvl = EventLogEntryType.Information)
        {
            try
            {
                Log(mthd.Name + " , " + msg, lvl);
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
        }

        #endregion

        #region Log Methods

        public void Log(string msg, EventLogEntryType lvl = EventLogEntryType.Information)
        {
            try
            {
                // Outside a task the id from the previous call is reused; the local keeps this
                // entry's id from being changed by a task logging at the same time.
                if (Task.CurrentId.HasValue) { m_eId = Task.CurrentId.Value; }
                // An entry written inside a task uses that task's id; otherwise it uses the stored
                // one, 1 until a task has logged.
                int eId = Task.CurrentId ?? m_eId;

                // The message is written as it is given, braces included.
                string eMsg = msg ?? "";

                // Example line: "3 , Information , 2024-01-05 , 02:15:07.1234 , Start , Created:
                // Logging"; the time uses the 24-hour clock.
                string lMsg = string.Format("{0} , {1} , {2} , {3} , {4}",
                    eId,
                    lvl,
                    DateTime.Now.ToString(_date_format),
                    DateTime.Now.ToString(_time_format),
                    eMsg);

                _eLog.WriteEntry(eMsg, lvl, eId);
                // The event log entry is written first, so a failing event log write skips the
                // file line too.
                WriteLine(lMsg);
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Tracing is read on every call, so a changed setting object takes effect without a new
        /// instance.
        /// </summary>
        public void Trace(MethodBase mthd, string msg)
        {
            try
            {
                if (_cnfg.LogSettings.Tracing) { Log(mthd, msg, EventLogEntryType.Information); }
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
        }

        public void LogFailure(MethodBase mthd, string msg)
        {
            try
            {
                Log(mthd, msg, EventLogEntryType.FailureAudit);
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
        }

        public void LogSuccess(MethodBase mthd, string msg)
        {
            try
            {
                Log(mthd, msg, EventLogEntryType.SuccessAudit);
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
        }

        public void LogError(MethodBase mthd, string msg, EventLogEntryType lvl = EventLogEntryType.Error)
        {
            try
            {
                Log(mthd, msg, lvl);
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Only the exception's Message is logged; the stack trace and inner exceptions are
        /// dropped.
        /// </summary>
        public void LogError(MethodBase mthd, Exception e, EventLogEntryType lvl = EventLogEntryType.Error)
        {
            try
            {
                LogError(mthd, e.Message, lvl);
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
        }

        #endregion

        #region Technical Support Methods

        private void WriteLine(string msg)
        {
            try
            {
                Write(msg + Environment.NewLine);
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
        }

        private void Write(string msg)
        {
            try
            {
                // The folder is recreated if it was removed while running, and both steps are
                // noted in the event log.
                if (!Directory.Exists(_cnfg.LogSettings.LogPath))
                {
                    _eLog.WriteEntry("Creating " + _cnfg.LogSettings.LogPath);

                    Directory.CreateDirectory(_cnfg.LogSettings.LogPath);

                    _eLog.WriteEntry("Created " + _cnfg.LogSettings.LogPath);
                }

                // One file per day, named "log_" plus the yyyy-MM-dd date and ".txt". ClearLogs
                // later removes these files by age.
                var path = _cnfg.LogSettings.LogPath + Path.DirectorySeparatorChar + "log" + "_" + DateTime.Now.ToString(_date_format) + ".txt";

                // The lock is static, so appends from all instances and threads are serialized;
                // the wait is effectively unbounded.
                _rwLock.AcquireWriterLock(int.MaxValue);

                File.AppendAllText(path, msg);
            }
            catch (Exception ex)
            {
                ErrorEventLog(MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                // Released only when it was taken, so a failure before the lock adds no second error.
                if (_rwLock.IsWriterLockHeld) { _rwLock.ReleaseWriterLock(); }
            }
        }

        #endregion

        private static void ErrorEventLog(MethodBase mthd, Exception ex)
        {
            // Uses the static event log and the stored id, not the file, so it works even when the
            // log folder is unusable.
            _eLog.WriteEntry(mthd.Name + " , " + ex.Message, EventLogEntryType.Error, m_eId);
        }

        #endregion

        #region Private support methods

        private static ReaderWriterLock _rwLock = new ReaderWriterLock();
        private static EventLog _eLog;
        private static int m_eId = 1;

        #endregion
    }
}
