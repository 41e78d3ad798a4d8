/*
 * Background task that runs queued device commands, one cycle every TASK_INVAL_MS. Add queues
 * (command, count) pairs under m_lock, and each cycle TaskMainProc calls ExecCommand. Depending on
 * IsExecAllCmdAtOnce, ExecCommand either runs the head entry and requeues it at the tail, or runs
 * every entry in one pass. A count of -1 repeats without end, and a positive count is the number
 * of runs left. A failed Execute is only logged and still uses up a run, while an exception is
 * logged, rethrown and turned into a false return by TaskMainProc.
 */
using System.Collections.Generic;
using System.Linq;
using DS.LogSpace;
using TaskCtrl;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// コマンド用タスク
    /// </summary>
    internal class CTaskCmd : CTaskThreadBase
    {
        /// <summary>
        /// タスク実行周期[ms]
        /// </summary>
        private const int TASK_INVAL_MS = 100;

        /// <summary>
        /// ログ出力用モジュール名
        /// </summary>
        private string LOG_MOD_NAME;

        /// <summary>
        /// ログ出力用ログ出力ユーティリティ用出力ラッパークラス
        /// </summary>
        private CLocalLogWrapper m_wlog;

        /// <summary>
        /// コマンド予約中かどうか
        /// </summary>
        private bool m_isReserved = false;

        /// <summary>
        /// コマンド予約中かどうかを取得、設定する
        /// </summary>
        public bool IsReserved
        {
            get { lock (m_lock) { return m_isReserved; } }
            set { lock (m_lock) { m_isReserved = value; } }
        }

        /// <summary>
        /// 一度にすべてのコマンドを実行するかどうか取得、設定する
        /// </summary>
        public bool IsExecAllCmdAtOnce { get; set; } = false;

        /// <summary>
        /// インスタンスの排他を取る為のオブジェクト
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// 実行するコマンドのリスト
        /// </summary>
        private List<(IDevCmd, int)> m_commands = new List<(IDevCmd, int)>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="logger"></param>
        public CTaskCmd(ILocalLog logger)
        {
            if (logger == null)
            {
                throw new System.ArgumentNullException("Argument logger is null.");
            }
            LOG_MOD_NAME = GetType().Name;
            try
            {
                // The wrapper writes to both the APP and DATA_ACQ logs.
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME,
                    new E_LOG_ID[2] { E_LOG_ID.APP, E_LOG_ID.DATA_ACQ });
                TaskIntervalTime = TASK_INVAL_MS;
            }
            catch (System.Exception ex)
            {
                // Constructor failures go to the caller's logger, because m_wlog may not exist
                // yet. The rethrow means no half-built task is returned.
                logger.Err(LOG_MOD_NAME, ex);
                throw;
            }
        }

        /// <summary>
        /// コマンド追加
        /// </summary>
        /// <param name="command"></param>
        public void Add(IDevCmd command, int count = 1)
        {
            lock (m_lock)
            {
                // The command is not checked for null. The default count of 1 runs it once, and -1
                // keeps it queued indefinitely.
                m_commands.Add((command, count));
            }
        }

        /// <summary>
        /// コマンド複数追加
        /// </summary>
        /// <param name="commands"></param>
        public void AddRange(List<IDevCmd> commands)
        {
        }

        /// <summary>
        /// 中断
        /// </summary>
        public void Abort()
        {
            lock (m_lock)
            {
                // Clear takes m_lock again on the same thread, which the reentrant Monitor lock
                // allows.
                Clear();
            }
        }

        /// <summary>
        /// コマンドを削除する
        /// </summary>
        public void Clear()
        {
            lock (m_lock)
            {
                m_commands.Clear();
            }
        }

        /// <summary>
        /// コマンドの残を取得する
        /// </summary>
        /// <returns></returns>
        public int GetRemaining()
        {
            lock (m_lock)
            {
                // Counts queue entries, not runs left: an entry with count 3 counts as 1.
                return m_commands.Count();
            }
        }

        /// <summary>
        /// タスク処理（前処理）
        /// </summary>
        /// <returns></returns>
        protected override bool TaskPreProc()
        {
            return true;
        }

        /// <summary>
        /// タスク処理（本処理）
        /// </summary>
        /// <returns></returns>
        protected override bool TaskMainProc()
        {
            try
            {
                ExecCommand();
            }
            catch (System.Exception ex)
            {
                m_wlog.LogErr(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        private void ExecCommand()
        {
            try
            {
                // The flag is read without the lock, so switching modes takes effect from the next
                // cycle.
                if (IsExecAllCmdAtOnce)
                {
                    ExecAllCommand();
                }
                else
                {
                    ExecOneCommand();
                }
            }
            catch (System.Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// すべてのコマンドを実行する
        /// </summary>
        private void ExecAllCommand()
        {
            try
            {
                // The whole pass holds m_lock, so Add, Clear and GetRemaining on other threads
                // wait until every command has executed.
                lock (m_lock)
                {
                    if (m_commands.Count == 0)
                    {
                        return;
                    }

                    for (int i = 0; i < m_commands.Count; ++i)
                    {
                        var cmdPair = m_commands[i];
                        // A false result is logged and the loop moves on; the entry still counts
                        // as run.
                        if (!cmdPair.Item1.Execute())
                        {
                            m_wlog.LogErr($"Failed execute command. ({cmdPair.Item1.GetName()})");
                        }

                        // Entries with -1 are never decremented and so never removed.
                        if (0 < cmdPair.Item2)
                        {
                            cmdPair.Item2--;
                            // The tuple is a value type, so the decremented copy must be written
                            // back into the list.
                            m_commands[i] = cmdPair;
                        }
                    }

                    // 実行済みのコマンドを削除
                    for (int i = m_commands.Count - 1; 0 <= i; i--)
                    {
                        // Removal walks backwards so RemoveAt does not shift entries not yet
                        // visited. Counts [1, -1, 3] become [0, -1, 2] after the pass and [-1, 2]
                        // after removal.
                        if (m_commands[i].Item2 == 0)
                        {
                            m_commands.RemoveAt(i);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// 1つだけコマンドを実行する
        /// </summary>
        private void ExecOneCommand()
        {
            try
            {
                lock (m_lock)
                {
                    if (m_commands.Count == 0)
                    {
                        return;
                    }

                    // Only the head entry runs in this cycle.
                    var cmdPair = m_commands.First();
                    if (!cmdPair.Item1.Execute())
                    {
                        m_wlog.LogErr($"Failed execute command. ({cmdPair.Item1.GetName()})");
                    }

                    // The entry is removed before being requeued, so it goes to the tail and
                    // entries take turns. [A(-1), B(2)] runs A, B, A, B, and B is then dropped.
                    m_commands.RemoveAt(0);

                    if (cmdPair.Item2 == -1)
                    {
                        // 無限ループの場合は、何度でも実行する
                        m_commands.Add(cmdPair);
                    }
                    else
                    {
                        // 指定回数実行
                        cmdPair.Item2--;
                        // A count of 0, or any negative other than -1, drops to zero or below
                        // after one run and is not requeued.
                        if (0 < cmdPair.Item2)
                        {
                            m_commands.Add(cmdPair);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Rethrown after logging. TaskMainProc logs the exception again and returns false
                // for this cycle.
                m_wlog.LogErr(ex);
                throw;
            }
        }

        /// <summary>
        /// タスク処理（後処理）
        /// </summary>
        protected override bool TaskPostProc()
        {
            return true;
        }

        /// <summary>
        /// リソースを解放する
        /// </summary>
        public void Release()
        {
            // Empties the queue just as Clear does.
            lock (m_lock)
            {
                m_commands.Clear();
            }
        }

        /// <summary>
        /// タスク名を取得する
        /// </summary>
        protected override string GetTaskName()
        {
            return LOG_MOD_NAME;
        }
    }
}
