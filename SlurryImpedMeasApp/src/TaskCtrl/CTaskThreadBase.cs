/*
 * Runs a derived task's work on its own thread in three phases. TaskPreProc is retried until it
 * returns true, TaskMainProc then repeats every TaskIntervalTime milliseconds until a stop is
 * requested, and TaskPostProc runs once at the end. TaskStart creates and starts that thread;
 * TaskStop raises a kill flag shared with the loop and then joins the thread. Each phase change is
 * written to TaskState, mirrored with cycle time and count into an optional VariableHolder, and
 * raised through NotifyTaskStateEvent. Log output goes through a replaceable delegate that
 * defaults to the console.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using VariableSpace;

namespace TaskCtrl
{
    public abstract class CTaskThreadBase : ITaskBase
    {
        /// <summary>
        /// When false, LogWrite drops every message, errors included, while TaskLastErrorMsg is
        /// still updated.
        /// </summary>
        bool m_bLogWriteFlag = true;
        public bool TaskLogWriteFlag
        {
            get
            {
                return m_bLogWriteFlag;
            }
            set
            {
                m_bLogWriteFlag = value;
            }
        }

        string m_strLastErrorMsg = "";
        public string TaskLastErrorMsg
        {
            get
            {
                return m_strLastErrorMsg;
            }
            protected set
            {
                m_strLastErrorMsg = value;
            }
        }

        /// <summary>
        /// Set only after the worker thread has started and cleared only by TaskStop. It stays true
        /// after a phase aborts and the thread ends, until TaskStop is called.
        /// </summary>
        bool m_bIsRunning = false;

        public bool TaskIsRunning
        {
            get
            {
                return m_bIsRunning;
            }
            protected set
            {
                m_bIsRunning = value;
            }
        }

        public string TaskName
        {
            get
            {
                return m_strTaskName;
            }
            protected set
            {
                m_strTaskName = value;
            }
        }

        /// <summary>
        /// The worker reads this once when it starts, so a change affects only the next TaskStart.
        /// </summary>
        int m_nTaskIntervalTime = 100;

        public int TaskIntervalTime
        {
            get
            {
                return m_nTaskIntervalTime;
            }
            set
            {
                m_nTaskIntervalTime = value;
            }
        }

        Thread m_Thread;

        /// <summary>
        /// Priority and the background flag below are applied only when TaskStart creates the
        /// thread. A background thread does not keep the process alive on exit.
        /// </summary>
        ThreadPriority m_ThreadPriority = ThreadPriority.Normal;
        public ThreadPriority TaskThreadPriority
        {
            get
            {
                return m_ThreadPriority;
            }
            set
            {
                m_ThreadPriority = value;
            }
        }

        bool m_bThreadBackground = true;
        public bool TaskIsBackground
        {
            get
            {
                return m_bThreadBackground;
            }
            set
            {
                m_bThreadBackground = value;
            }
        }

        /// <summary>
        /// Written by TaskStop on the caller's thread and by abort on the worker; both loops test
        /// it before every cycle.
        /// </summary>
        bool m_bTaskKillFlag = false;

        /// <summary>
        /// Reset to zero by each TaskStart. Every attempt is counted, so two false returns followed
        /// by a true give 3.
        /// </summary>
        ulong m_ulPreProcCount = 0;
        public ulong PreProcCount
        {
            get
            {
                return m_ulPreProcCount;
            }
        }

        ulong m_ulMainProcCount = 0;
        public ulong MainProcCount
        {
            get
            {
                return m_ulMainProcCount;
            }
        }

        /// <summary>
        /// ExecutionCycle is the time between consecutive stopwatch restarts. The first cycle
        /// covers one TaskMainProc call; later ones also include the previous sleep, so an interval
        /// of 100 ms and a 5 ms main step read about 105 ms.
        /// </summary>
        private Stopwatch m_Sw = new Stopwatch();
        public double ExecutionCycle { get; private set; }

        string m_strTaskName = "TaskBase";

        /// <summary>
        /// The default writer prints a time stamp, module, member and message to the console and
        /// ignores the file path and line arguments.
        /// </summary>
        Action<string, string, string, int, string> m_LogWriter = (module, message, file, line, method) => { Console.WriteLine("{0}, {1}, {2}, {3}", DateTime.Now.ToString("yyyy/MM/dd, HH:mm:ss.fff"), module, method, message); };
        VariableHolder m_VariableHolder;

        /// <summary>
        /// Filled on the first TaskStart from GetTaskName; a name "Meas" gives "Meas_CycleTime",
        /// "Meas_CycleCount" and "Meas_TaskState". Once filled, they are never registered again.
        /// </summary>
        string m_strDerivedName = "";
        string m_strVarNameCycleTime = "";
        string m_strVarNameCycleCount = "";
        string m_strVarNameTaskState = "";

        EN_TASK_STATE m_TaskState;
        public EN_TASK_STATE TaskState
        {
            get { return m_TaskState; }
            // Each assignment also pushes the new state into the VariableHolder entry, if one was
            // registered.
            private set { m_TaskState = value; UpdateVarHolder(m_strVarNameTaskState, m_TaskState); }
        }

        public event NotifyTaskStateEventHandler NotifyTaskStateEvent;

        /// <summary>
        /// Handlers run synchronously on whichever thread changes state: the caller's thread for
        /// TaskStart and TaskStop, the worker thread for phase changes.
        /// </summary>
        protected void ProcNotifyEvent(object sender, CTaskStateEventArgs e)
        {
            if (NotifyTaskStateEvent != null)
            {
                NotifyTaskStateEvent.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Only TaskPreProc's result is used, with false meaning retry after the interval. Results
        /// of TaskMainProc and TaskPostProc are ignored, and an exception from any of the three
        /// aborts the task.
        /// </summary>
        protected abstract bool TaskPreProc();
        protected abstract bool TaskMainProc();
        protected abstract bool TaskPostProc();

        /// <summary>
        /// 派生クラス名を返す。
        /// </summary>
        /// <returns></returns>
        protected abstract string GetTaskName();

        protected CTaskThreadBase()
        {
        }

        /// <summary>
        /// メイン処理開始
        /// </summary>
        /// <returns></returns>
        public bool TaskStart()
        {
            try
            {
                // Logged before the running check, so a repeated call still logs a start message
                // but changes nothing else.
                LogWrite("<<< " + TaskName + " : Task Start. >>>");

                if (m_bIsRunning == true) { return true; }

                // Runs before the thread exists, so the variable names are in place before the
                // worker first updates them.
                RegistVarHolder();

                // A leftover thread object while not running is treated as an error: ERR is raised
                // and false returned without changing TaskState.
                if (m_Thread != null) { m_strLastErrorMsg = m_strTaskName + " : Start() : Task object is not null."; LogWrite(m_strLastErrorMsg); ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.ERR, m_strLastErrorMsg)); return false; }

                TaskState = EN_TASK_STATE.START;
                m_ulPreProcCount = 0;
                m_ulMainProcCount = 0;
                ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.START));
                // Must be cleared before the thread starts, or the flag left by the previous
                // TaskStop would send the worker straight to post-processing.
                m_bTaskKillFlag = false;
                m_Thread = new Thread(new ThreadStart(LoopProcThread));
                m_Thread.Priority = m_ThreadPriority;
                m_Thread.IsBackground = m_bThreadBackground;
                m_Thread.Start();
                // These follow Thread.Start, so the worker may already publish PRE_PROC before
                // START_COMP is set and raised.
                m_bIsRunning = true;
                TaskState = EN_TASK_STATE.START_COMP;
                ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.START_COMP));
            }
            catch (Exception ex)
            {
                m_strLastErrorMsg = m_strTaskName + " : Start() : " + ex.Message; LogWrite(m_strLastErrorMsg); ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.ERR, m_strLastErrorMsg)); return false;
            }
            return true;
        }


        /// <summary>
        /// メイン処理終了
        /// </summary>
        /// <returns></returns>
        public bool TaskStop()
        {
            try
            {
                if (m_bIsRunning == false) return true;
                TaskState = EN_TASK_STATE.STOP;
                ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.STOP)); m_bTaskKillFlag = true;
                if (m_Thread != null)
                {
                    if (m_Thread.ThreadState != System.Threading.ThreadState.Unstarted)
                    {
                        // Blocks until the worker finishes its current cycle, its sleep and
                        // TaskPostProc. Joining an unstarted thread throws, hence the check, and a
                        // call made from a handler on the worker thread would wait on itself.
                        m_Thread.Join();
                    }
                }
                m_Thread = null;
                m_bIsRunning = false;
                TaskState = EN_TASK_STATE.STOP_COMP;
                ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.STOP_COMP));
            }
            catch (Exception e)
            {
                m_strLastErrorMsg = m_strTaskName + " : End() : " + e.Message; LogWrite(m_strLastErrorMsg); ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.ERR, m_strLastErrorMsg));
                return false;
            }

            // Reached only when a running task was stopped without error.
            LogWrite("<<< " + TaskName + " : Task Finish. >>>");

            return true;
        }


        /// <summary>
        /// Passing null disables logging entirely.
        /// </summary>
        public void SetTaskLogWriter(Action<string, string, string, int, string> action)
        {
            m_LogWriter = action;
        }

        /// <summary>
        /// Must be set before the first TaskStart, because variable registration happens only then.
        /// </summary>
        public void SetVariableHolder(VariableHolder variableHolder)
        {
            m_VariableHolder = variableHolder;
        }


        /// <summary>
        /// イベントを定期的に処理する関数です。
        /// </summary>
        private void LoopProcThread()
        {
            // Used on an exception. It does not log, since its callers already did, and because
            // each caller returns right after, an abort in PreProc or MainProc skips TaskPostProc.
            void abort(EN_TASK_STATE state, string strLog)
            {
                TaskState = state;

                // Mainプロセスで制御フローが抜けるようにする
                m_bTaskKillFlag = true;

                strLog = state.ToString() + " : " + strLog;
                ProcNotifyEvent(this, new CTaskStateEventArgs(state, strLog));
            }

            bool bRet = false;
            int nIntervalTime = m_nTaskIntervalTime;
            // If TaskStop ran before the worker got here, both loops are skipped but TaskPostProc
            // still runs.
            if (m_bTaskKillFlag == false)
            {
                TaskState = EN_TASK_STATE.PRE_PROC;

                ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.PRE_PROC));
                while (m_bTaskKillFlag == false)
                {
                    try
                    {
                        ++m_ulPreProcCount;
                        bRet = TaskPreProc();
                        if (bRet == false)
                        {
                            Thread.Sleep(nIntervalTime); continue;
                        }
                    }
                    catch (Exception e)
                    {
                        m_strLastErrorMsg = m_strTaskName + " : PreProc() : " + e.Message; LogWrite(m_strLastErrorMsg);
                        abort(EN_TASK_STATE.PRE_PROC_ABORT, m_strLastErrorMsg);
                        return;
                    }
                    if (bRet == true) break;
                }
                // Also reached when a stop ends the retry loop before TaskPreProc ever succeeded;
                // the main loop is then skipped.
                TaskState = EN_TASK_STATE.PRE_PROC_COMP;
                ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.PRE_PROC_COMP));
                Thread.Sleep(nIntervalTime);
            }

            if (m_bTaskKillFlag == false)
            {
                TaskState = EN_TASK_STATE.MAIN_PROC;

                ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.MAIN_PROC));
                m_Sw.Restart();
                while (m_bTaskKillFlag == false)
                {
                    try
                    {
                        ++m_ulMainProcCount;
                        TaskMainProc();

                        ExecutionCycle = m_Sw.Elapsed.TotalMilliseconds;
                        UpdateVarHolder(m_strVarNameCycleTime, ExecutionCycle);
                        UpdateVarHolder(m_strVarNameCycleCount, MainProcCount);
                        m_Sw.Restart();
                    }
                    catch (Exception e)
                    {
                        m_strLastErrorMsg = m_strTaskName + " : MainProc() : " + e.Message; LogWrite(m_strLastErrorMsg);
                        abort(EN_TASK_STATE.MAIN_PROC_ABORT, m_strLastErrorMsg);
                        return;
                    }
                    // The sleep follows every cycle, so a stop is noticed at most one TaskMainProc
                    // call plus one interval later.
                    Thread.Sleep(nIntervalTime);
                }
                TaskState = EN_TASK_STATE.MAIN_PROC_COMP;
                ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.MAIN_PROC_COMP));
                Thread.Sleep(nIntervalTime);
            }

            // Runs whenever the earlier phases did not abort, including after a stop.
            TaskState = EN_TASK_STATE.POST_PROC;
            ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.POST_PROC));

            try
            {
                TaskPostProc();
            }
            catch (Exception e)
            {
                m_strLastErrorMsg = m_strTaskName + " : PostProc() : " + e.Message; LogWrite(m_strLastErrorMsg);
                abort(EN_TASK_STATE.POST_PROC_ABORT, m_strLastErrorMsg);
                return;
            }
            TaskState = EN_TASK_STATE.POST_PROC_COMP;
            ProcNotifyEvent(this, new CTaskStateEventArgs(EN_TASK_STATE.POST_PROC_COMP));
        }

        private void LogWrite(string strLog,
            [CallerFilePath] string strFilePath = "",
            [CallerLineNumber] int nLineNumber = -1,
            [CallerMemberName] string strMemberName = "")
        {
            if (m_LogWriter != null && m_bLogWriteFlag)
            {
                // The module text joins the runtime type with TaskName, for example
                // "MyTask(TaskBase)" when TaskName was never set. File, line and member come from
                // the caller-info attributes at the LogWrite call site.
                m_LogWriter.Invoke(this.GetType().Name + "(" + m_strTaskName + ")", strLog, strFilePath, nLineNumber, strMemberName);
            }
        }

        private void RegistVarHolder()
        {
            if (string.IsNullOrEmpty(m_strDerivedName))
            {
                m_strDerivedName = GetTaskName();
            }

            if (string.IsNullOrEmpty(m_strVarNameCycleTime))
            {
                m_strVarNameCycleTime = m_strDerivedName + "_CycleTime";
                RegistVarHolder(m_strVarNameCycleTime, ExecutionCycle);
            }

            if (string.IsNullOrEmpty(m_strVarNameCycleCount))
            {
                m_strVarNameCycleCount = m_strDerivedName + "_CycleCount";
                RegistVarHolder(m_strVarNameCycleCount, MainProcCount);
            }

            if (string.IsNullOrEmpty(m_strVarNameTaskState))
            {
                m_strVarNameTaskState = m_strDerivedName + "_TaskState";
                RegistVarHolder(m_strVarNameTaskState, TaskState);
            }
        }

        private void RegistVarHolder(string strName, object objData)
        {
            // Does nothing when no holder is set; the registered initial value is the current one.
            m_VariableHolder?.Regist(new Variable(strName, objData));
        }

        private void UpdateVarHolder(string strName, object objData)
        {
            // The writer is looked up by name on every call, and an unknown name or missing holder
            // leaves the update undone.
            IVariableWriter writer = m_VariableHolder?.GetWriterIf(strName);
            if (writer != null)
            {
                writer.Data = objData;
            }
        }
    }
}
