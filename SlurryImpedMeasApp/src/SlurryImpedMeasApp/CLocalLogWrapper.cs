/*
 * Sends log entries tagged with a module name to one or more logs held by App.LogManager. Each
 * public Log method gets the caller's file, line and member through caller-info attributes and
 * passes a lambda to Write. Write runs that lambda on each log that GetLogs picks from the ORed
 * IDs. While App.LogManager is null, entries are dropped without error. LogOpe and LogAct write
 * Info entries with "[OPE] " or "[ACT] " in front.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DS.LogSpace;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// ローカルログのラッパー
    /// モジュール名を付けて、App.LogManager の指定ID(複数可)のログへ出力する。IDの指定がなければ APP。
    /// </summary>
    public class CLocalLogWrapper
    {
        /// <summary>
        /// モジュール名
        /// </summary>
        private readonly string m_module;

        /// <summary>
        /// 出力先ログID
        /// </summary>
        private readonly E_LOG_ID[] m_ids;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="module">モジュール名</param>
        /// <param name="ids">出力先ログID(なければ APP)</param>
        public CLocalLogWrapper(string module, params E_LOG_ID[] ids)
        {
            // A null module name becomes an empty string.
            m_module = module ?? "";
            // Calling with no IDs, a null array or an empty array all fall back to APP.
            m_ids = (ids == null || ids.Length == 0) ? new E_LOG_ID[] { E_LOG_ID.APP } : ids;
        }

        #region ログ出力

        /// <summary>
        /// The compiler fills the last three parameters at the call site; passing them by hand
        /// overrides the caller's location.
        /// </summary>
        public void LogErr(Exception ex, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = 0, [CallerMemberName] string strMemberName = "")
        {
            Write(log => log.Err(m_module, ex, strFilePath, iLineNumber, strMemberName));
        }

        public void LogErr(string message, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = 0, [CallerMemberName] string strMemberName = "")
        {
            Write(log => log.Err(m_module, message, strFilePath, iLineNumber, strMemberName));
        }

        /// <summary>
        /// 呼び出し元の行番号・メンバー名を受け取る形
        /// </summary>
        public void LogErr(string message, int iLineNumber, string strMemberName)
        {
            // The empty file path is passed explicitly so the call binds to the four-parameter
            // overload with the caller's line and member, not this line's.
            LogErr(message, "", iLineNumber, strMemberName);
        }

        public void LogWrn(string message, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = 0, [CallerMemberName] string strMemberName = "")
        {
            Write(log => log.Warn(m_module, message, strFilePath, iLineNumber, strMemberName));
        }

        public void LogInf(string message, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = 0, [CallerMemberName] string strMemberName = "")
        {
            Write(log => log.Info(m_module, message, strFilePath, iLineNumber, strMemberName));
        }

        /// <summary>
        /// 操作ログ
        /// </summary>
        public void LogOpe(string message, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = 0, [CallerMemberName] string strMemberName = "")
        {
            Write(log => log.Info(m_module, "[OPE] " + message, strFilePath, iLineNumber, strMemberName));
        }

        /// <summary>
        /// 動作ログ
        /// </summary>
        public void LogAct(string message, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = 0, [CallerMemberName] string strMemberName = "")
        {
            Write(log => log.Info(m_module, "[ACT] " + message, strFilePath, iLineNumber, strMemberName));
        }

        public void LogDbg(string message, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = 0, [CallerMemberName] string strMemberName = "")
        {
            Write(log => log.Debug(m_module, message, strFilePath, iLineNumber, strMemberName));
        }

        public void LogTrc(string message, [CallerFilePath] string strFilePath = "", [CallerLineNumber] int iLineNumber = 0, [CallerMemberName] string strMemberName = "")
        {
            Write(log => log.Trace(m_module, message, strFilePath, iLineNumber, strMemberName));
        }

        #endregion

        /// <summary>
        /// 指定IDの各ログに出力する
        /// </summary>
        private void Write(Action<ILocalLog> write)
        {
            // GetLogs is a lazy iterator, so App.LogManager is read when this loop starts, at each
            // write.
            foreach (var log in GetLogs())
            {
                write(log);
            }
        }

        /// <summary>
        /// 指定IDのログ (LogManager がまだ無ければ空)
        /// </summary>
        private IEnumerable<ILocalLog> GetLogs()
        {
            // Read on every write, so a wrapper built before the log manager exists starts writing
            // once it is set.
            CLogManager manager = App.LogManager;
            if (manager == null)
            {
                yield break;
            }

            // The IDs are ORed into one value, so a repeated ID still sends each log at most one
            // entry.
            E_LOG_ID flags = 0;
            foreach (var id in m_ids)
            {
                flags |= id;
            }
            // APP and DEFAULT both go to the App log.
            if (flags.HasFlag(E_LOG_ID.APP) || flags.HasFlag(E_LOG_ID.DEFAULT))
            {
                yield return manager.App;
            }
            if (flags.HasFlag(E_LOG_ID.DATA_ACQ))
            {
                yield return manager.DataAcq;
            }
            if (flags.HasFlag(E_LOG_ID.ANALYSIS))
            {
                yield return manager.Analysis;
            }
        }
    }
}
