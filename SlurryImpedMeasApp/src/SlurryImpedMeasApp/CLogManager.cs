/*
 * Owns four log queues (APP, DATA_ACQ, ANALYSIS, ERROR) and drives their file output from one
 * background task. The constructor hands each queue a callback that adds writer clients to a
 * shared list. Initialize reads each queue's settings from the INI file, logs those settings and
 * any delete results, routes the other three queues' errors to the ERROR queue, and starts the
 * task. The task repeatedly notifies every writer client and, once per day at the configured hour,
 * asks them to delete logs. Terminate stops the loop, waits for the task, then terminates each
 * queue.
 */
using GALRALIX.Helper;
using DS.LogSpace;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SlurryImpedMeasApp
{
    public class CLogManager
    {
        private readonly string  LOG_MOD_NAME;

        private Task m_taskLogSave;
        private bool m_flagTaskLive;
        private bool m_flagDelete;

        /// <summary>
        /// Filled through the callback passed to each queue's AddInterface in the constructor; the
        /// background task walks it on every pass.
        /// </summary>
        private List<INotifyLogWriter> m_listLogWriterClient = new List<INotifyLogWriter>();
        private List<ILocalLog> m_listLog = new List<ILocalLog>();

        public ILocalLog App { get; private set; } = new CLocalLogQueue("APP");
        public ILocalLog DataAcq { get; private set; } = new CLocalLogQueue("DATA_ACQ");
        public ILocalLog Analysis { get; private set; } = new CLocalLogQueue("ANALYSIS");
        /// <summary>
        /// Private, so callers cannot log to it directly; the other queues report to it once
        /// Initialize calls SetErrorLogger.
        /// </summary>
        private ILocalLog Error { get; set; } = new CLocalLogQueue("ERROR");

        public int DeleteTime { get; private set; }

        /// <summary>
        /// Milliseconds the background task sleeps between passes.
        /// </summary>
        private int m_logSaveInterval = 500;
        public CLogManager()
        {
            LOG_MOD_NAME = GetType().Name;

            ((INotifyLogWriter)App).AddInterface(AddLogWriterClient);
            ((INotifyLogWriter)DataAcq).AddInterface(AddLogWriterClient);
            ((INotifyLogWriter)Analysis).AddInterface(AddLogWriterClient);
            ((INotifyLogWriter)Error).AddInterface(AddLogWriterClient);

            // This order sets the order in which settings and delete results are logged and queues
            // are terminated.
            m_listLog.Add(App);
            m_listLog.Add(DataAcq);
            m_listLog.Add(Analysis);
            m_listLog.Add(Error);
        }

        #region Class ＆＆ Terminate
        public bool Initialize(string strDirPath, string strFileName, out string strErr)
        {
            strErr = "";

            try
            {
                string strBuff;

                int deleteHour = CRwIni.ReadInt(Path.Combine(strDirPath, strFileName), "GENERAL", "DELETE_TIME", 0);
                // DeleteLog compares this value with DateTime.Now.Hour, so it must lie within 0 to
                // 23 to ever match.
                DeleteTime = DS.Tools.CTools.GetRange<int>(deleteHour, 0, 23);

                if (!App.ReadFile(strDirPath, strFileName, "APP", CGDefine.AppBinName, out strBuff))
                {
                    strErr += "AppLog file initialize failed: " + strBuff + Environment.NewLine;
                }
                if (!DataAcq.ReadFile(strDirPath, strFileName, "DATA_ACQ", CGDefine.AppBinName, out strBuff))
                {
                    strErr += "DataAcqLog file initialize failed: " + strBuff + Environment.NewLine;
                }
                if (!Analysis.ReadFile(strDirPath, strFileName, "ANALYSIS", CGDefine.AppBinName, out strBuff))
                {
                    strErr += "AnalysisLog file initialize failed: " + strBuff + Environment.NewLine;
                }
                if (!Error.ReadFile(strDirPath, strFileName, "ERROR", CGDefine.AppBinName, out strBuff))
                {
                    strErr += "ErrorLog file initialize failed: " + strBuff + Environment.NewLine;
                }

                // DataAcq is the only queue without a daily log file.
                App.SetDailyLogFile(true);
                DataAcq.SetDailyLogFile(false);
                Analysis.SetDailyLogFile(true);
                Error.SetDailyLogFile(true);

                // INIファイル読み込み結果
                string strMsg = string.Format("{0} [GENERAL] DELETE_TIME={1}H", "Log.ini", DeleteTime);
                App.Info(LOG_MOD_NAME, strMsg);

                // App receives one settings line per queue, including one describing itself.
                foreach (var log in m_listLog)
                {
                    // INIファイル読み込み結果
                    string strMsgLdBase = string.Format("{0} [{1}] PATH={2},LEVEL={3},PERIOD={4},SRC_INFO={5},EXC_INFO={6},LOG_NAME={7},MAX_FILE_SIZE={8}", "Log.ini", log.Name, log.LogDirPath, log.LogLevel, log.PeriodDays, log.OutputSrcInfo ? "1" : "0", log.OutputExcInfo ? "1" : "0", log.LogFilePrefix, log.MaxSizeLogFile);
                    App.Info(LOG_MOD_NAME, strMsgLdBase);
                }

                //ログファイル削除結果
                foreach(var log in m_listLog)
                {
                    log.GetDeleteResult(out string deleteResult);
                    if (!string.IsNullOrEmpty(deleteResult))
                    {
                        App.Info(LOG_MOD_NAME, $"LogDelete [{log.Name}] Result=({deleteResult})");
                    }

                }

                // Read failures are collected rather than returned early, so every queue is
                // attempted and the settings are still logged; on failure the error loggers are
                // not wired and the save task is not started.
                if (!string.IsNullOrEmpty(strErr))
                {
                    strErr = strErr.TrimEnd(Environment.NewLine.ToCharArray());
                    return false;
                }
                App.SetErrorLogger(Error);
                DataAcq.SetErrorLogger(Error);
                Analysis.SetErrorLogger(Error);
                // The ERROR queue has no error logger, so its own failures are not routed back
                // into itself.
                Error.SetErrorLogger(null);

                DataAcq.StopLog();

                // Created unstarted; m_flagTaskLive is set before Start so ProcTask's loop does
                // not exit on its first check.
                m_taskLogSave = new Task(() => { ProcTask(); } );
                if (m_taskLogSave == null)
                {
                    strErr += "LogSave task start failed!" + Environment.NewLine;
                    return false;
                }
                m_flagTaskLive = true;
                m_taskLogSave.Start();
            }
            catch (Exception ex)
            {
                strErr += LOG_MOD_NAME + ": Initialize: catch error! <" + ex.Message + ">";
                return false;
            }

            return true;
        }

        public void Terminate()
        {
            try
            {
                // Clearing the flag ends ProcTask after its current pass, which can include a 500
                // ms sleep, plus another 500 ms if a deletion is running. Wait blocks until then,
                // so the queues are terminated only after the last writer notification.
                m_flagTaskLive = false;
                m_taskLogSave.Wait();

                foreach (var log in m_listLog)
                {
                    log.Terminate();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(LOG_MOD_NAME + ".Terminate: catch error! <" + ex.Message + ">");
            }
        }
        #endregion

        #region Private method
        private void NotifyLogWriterClient()
        {
            foreach (var client in m_listLogWriterClient)
            {
                client.NotifyLogWriter();
            }
        }

        private void NotifyLogDeleteClient()
        {
            foreach (var client in m_listLogWriterClient)
            {
                client.NotifyLogDelete();
            }
        }

        private void AddLogWriterClient(INotifyLogWriter writer)
        {
            m_listLogWriterClient.Add(writer);
        }

        private void ProcTask()
        {
            // Each pass notifies writers, checks the delete hour, then sleeps. An exception is
            // printed to the console and the loop continues with the next pass.
            while (m_flagTaskLive)
            {
                try
                {
                    //File ログ
                    NotifyLogWriterClient();
                    DeleteLog();

                    System.Threading.Thread.Sleep(m_logSaveInterval);

                }
                catch (Exception ex)
                {
                    Console.WriteLine(LOG_MOD_NAME + ".ProcTask: catch error! <" + ex.Message + ">");
                }
            }
        }

        private void DeleteLog()
        {
            int hour = DateTime.Now.Hour;

            // m_flagDelete makes deletion fire once per day. With DeleteTime 3, the first pass
            // after 03:00 runs it, later passes before 04:00 skip it, and the first pass at 04:00
            // resets the flag for the next day.
            if (hour == DeleteTime )
            {                
                if (m_flagDelete == false)
                {
                    m_flagDelete = true;

                    NotifyLogDeleteClient();
                    App.Trace(LOG_MOD_NAME, "DeleteLog");

                    // Waits 500 ms after notifying the clients, then collects each queue's delete
                    // result.
                    System.Threading.Thread.Sleep(500);
                    foreach (var log in m_listLog)
                    {
                        log.GetDeleteResult(out string deleteResult);
                        if (!string.IsNullOrEmpty(deleteResult))
                        {
                            App.Info(LOG_MOD_NAME, $"LogDelete [{log.Name}] Result=({deleteResult})");
                        }
                    }
                }
            }
            else
            { 
                // Resetting in every other hour re-arms deletion for the next time DeleteTime
                // comes round.
                m_flagDelete = false;
            }
        }
        #endregion
    }

}
