/*
 * Runs an impedance sweep as a state machine driven by repeated TaskMainProc calls from the base
 * task. Callers pass a CCtrlMeas to InitMeas and a condition to SetMeas. SetMeas builds the init,
 * request and measure commands through CCtrlMeas and derives the frequency list, point interval,
 * point count and repeat count; StartMeas then requests RUN. Each Execute pass either copies the
 * requested state into its acknowledged copy or, while RUN is acknowledged and not paused,
 * advances by at most one point: it checks for finish, initializes the device once, waits out the
 * point interval, queries the device before the first point, and measures one frequency. Results
 * leave through PostInit, PostRequestProc, PostProc and PostMeasFinish, and the flags, counters
 * and states shared by callers and the loop sit behind m_lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using DS.LogSpace;


namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Meas main task.
    /// </summary>
    internal class CTaskMeas : TaskCtrl.CTaskThreadBase
    {
        //=================================================================
        // Define
        //=================================================================
        /// <summary>Task interval time(ms)</summary>
        private const int TASK_INVAL_MS = 20;

        //=================================================================
        // Member
        //=================================================================
        private String LOG_MOD_NAME;

        /// <summary>
        /// m_log is the logger passed in. m_wlog writes under this class's name to the APP and
        /// DATA_ACQ logs, and every method after construction logs through it.
        /// </summary>
        private ILocalLog m_log;
        private CLocalLogWrapper m_wlog;
        /// <summary>
        /// Guards the states, flags, counters, delegates and command fields read by both the public
        /// methods and the Execute loop. Monitor locks are re-entrant, so the locked properties can
        /// be used inside other locked blocks such as StartMeas.
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// m_measStat is the requested state, written by SetMainStat. m_measStatAck is the state
        /// Execute has applied. The two differ only between a request and the next Execute pass.
        /// </summary>
        private E_MS_TASK_STAT m_measStat;             // State of constraint body(Actually process)
        private E_MS_TASK_STAT m_measStatAck;          // Reflex notice for constraint body
        /// <summary>
        /// Set to MEAS by StartMeas until ExecEndOrRepeat ends the run, and to INIT by InitMeas and
        /// at run end. IsCanStart, IsCheckInterval and the SetMeas guard read it.
        /// </summary>
        private E_INTERNAL_STAT m_eInterStat = E_INTERNAL_STAT.INIT;

        /// <summary>
        /// Times the points of a run. ResetIntervalTimer stops and zeroes it, and IsCheckInterval
        /// starts it again on its next call.
        /// </summary>
        private Stopwatch m_swMeasInval = new Stopwatch();   // Measurement timer
        /// <summary>
        /// Counts the points attempted in the current sweep, failed ones included. It indexes
        /// Freqs, becomes the 1-based NumberOfTimes as m_measCount + 1, and ends the sweep once it
        /// reaches m_measParam.Count.
        /// </summary>
        private int m_measCount;        // Count of measurements in one measurement(0-based begin)
        /// <summary>
        /// Sweeps completed in the current run; only ExecEndOrRepeat increments it.
        /// </summary>
        private int m_measRepeatCount;  // count of measurement repetitions
        /// <summary>
        /// Used by IsCheckInterval only when the internal state is not MEAS.
        /// </summary>
        private int m_measDefaultIntervalMs = 500;   // Measurement default timer
        /// <summary>
        /// Elapsed milliseconds at the start of the current point slot, rounded down to a multiple
        /// of the interval. The next point is due once the stopwatch is past it by more than the
        /// interval.
        /// </summary>
        private long m_elapsedTimeBk;   // Measurement timer previous count(ms)
        private int m_measIntervalMs;   // Measurement interval
        private int m_measRepetitionWaitMs = 500;      // Measurement repetition wait time(ms)

        /// <summary>
        /// Set once ExecInit succeeds. Device initialization then runs once per StartMeas and is
        /// not repeated between sweeps of the same run.
        /// </summary>
        private bool m_isInitMeas;      // Is complete initial measurement
        /// <summary>
        /// Makes the first point after initialization send the request query first.
        /// </summary>
        private bool m_isFirstMeas;     // Is first measurement
        /// <summary>
        /// Set by StopMeas. The loop reads it only through the snapshot taken in GetSnapFinishInfo.
        /// </summary>
        private bool m_isExternalStop;  // External stop request

        /// <summary>
        /// Set by any failure inside the loop, together with m_meas_errcode. On the next pass it
        /// ends the run with FAILED_MEAS and takes precedence over a user stop.
        /// </summary>
        private bool m_isInternalStop;  // Internal stop request
        /// <summary>
        /// While set, Execute skips Run, so a pending StopMeas or a finished sweep also waits until
        /// the pause is lifted. StartMeas does not clear it.
        /// </summary>
        private bool m_isPause;         // Is pause request      
        private E_MEAS_ERR m_meas_errcode;  // Measure error code

        /// <summary>
        /// Per-pass copy of the stop flags, point counts and error code, taken under the lock.
        /// ExecJudgeFinish and ExecEndOrRepeat therefore decide from the same values even if
        /// StopMeas runs in between.
        /// </summary>
        private (bool isExtStop, bool isIntStop, int count, int countMax, E_MEAS_ERR errCode) m_finishInfo;  // Finish information
        private CCtrlMeas m_meas;       // Meas application

        private DataMeasCondition m_condition;  // Measurement condition

        /// <summary>
        /// Holds only the main measure command, under key DNO_LCR_MET. SetMeterCommands clears it
        /// before adding, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private Dictionary<E_DEVTYP_NO, IDevCmd> m_cmdMeasList = new Dictionary<E_DEVTYP_NO, IDevCmd>();   // Measure commands
        private IDevCmd m_cmdReq;       // Request command
        private IDevCmd m_cmdMeasMain;  // Main meas command
        private IDevCmd m_cmdInitSet;   // Initialize/setting command

        /// <summary>
        /// Null until SetMeas builds it, and StartMeas refuses to start without it.
        /// </summary>
        private DataMeasModeParam m_measParam;   // Measurement mode parameters
        private IDataDevReq m_reqDevData;   // Request device data
        /// <summary>
        /// Last output from the main measure command, kept for the finish data. It is null after
        /// StartMeas until a point produces output.
        /// </summary>
        private CDevCmdBase.DataOutput m_outputLcr;     // Lcr measure data
        
        /// <summary>
        /// Last value warning or error text. CheckMeasValueError logs only when this text changes.
        /// </summary>
        private string m_warningMsg = "";

        /// <summary>Init task</summary>
        /// <param name="logger">Local logger</param>
        public CTaskMeas(ILocalLog logger)
        {
            // The logger is checked first because the catch below needs it to report construction
            // failures.
            if (logger == null)
            {
                throw new ArgumentNullException("Argument logger is null.");
            }

            // Initialize member
            LOG_MOD_NAME = GetType().Name;

            m_log = logger;

            try
            {
                // If building the wrapper fails, m_wlog is unusable, so the logger passed in
                // records the exception before it is rethrown.
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[] { E_LOG_ID.APP, E_LOG_ID.DATA_ACQ });
                TaskIntervalTime = TASK_INVAL_MS;
            }
            catch (Exception e)
            {
                logger.Err(LOG_MOD_NAME, e);
                throw;
            }
        }

        #region [ Define data properties ]

        /// <summary>State of constraint body(Actually process)</summary>
        public E_MS_TASK_STAT MeasStat
        {
            // Returns the acknowledged state, not the requested one. After StartMeas it still
            // reads IDLE until the next Execute pass copies RUN across.
            get
            {
                lock (m_lock)
                {
                    return m_measStatAck;
                }
            }
        }

        /// <summary>Internal processing state</summary>
        private E_INTERNAL_STAT InterStat
        {
            // Read by both the public methods and the loop, so every access goes through m_lock.
            get
            {
                lock (m_lock)
                {
                    return m_eInterStat;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_eInterStat = value;
                }
            }
        }

        /// <summary>Flag for external stop request</summary>
        private bool IsExternalStop
        {
            // Written by StopMeas from outside the loop and cleared by StartMeas; read in
            // GetSnapFinishInfo.
            get
            {
                lock (m_lock)
                {
                    return m_isExternalStop;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_isExternalStop = value;
                }
            }
        }

        /// <summary>Flag for internal stop request</summary>
        private bool IsInternalStop
        {
            // Written by the loop on every failure path and cleared by StartMeas.
            get
            {
                lock (m_lock)
                {
                    return m_isInternalStop;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_isInternalStop = value;
                }
            }
        }


        // Delegate----- START -----
        private Action<E_MEAS_TRIGGER, DataMeasTrigProgMonitor> m_waitStartDisp;
        /// <summary>
        /// PostProc receives each point's output, or null when the point failed before producing
        /// output. PostMeasFinish receives the DataMeasFinish built at the end of every sweep.
        /// PostRequestProc receives the request command's output before the first point.
        /// </summary>
        private Action<CDevCmdBase.DataOutput> m_postProc;
        private Action<IDataDevOutput> m_postMeasFinish;
        private Action<IDataDevReq> m_postRequestProc;

        /// <summary>
        /// Waiting start display function
        /// </summary>
        public Action<E_MEAS_TRIGGER, DataMeasTrigProgMonitor> WaitStartDisp
        {
            // Accessors go through m_lock so a callback replaced by a caller is read whole by the
            // loop.
            get
            {
                lock (m_lock)
                {
                    return m_waitStartDisp;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_waitStartDisp = value;
                }
            }
        }

        /// <summary>
        /// After of command proccess function.
        /// </summary>
        public Action<CDevCmdBase.DataOutput> PostProc
        {
            get
            {
                lock (m_lock)
                {
                    return m_postProc;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_postProc = value;
                }
            }
        }

        /// <summary>
        /// After of meas finish proccess function.
        /// </summary>
        public Action<IDataDevOutput> PostMeasFinish
        {
            get
            {
                lock (m_lock)
                {
                    return m_postMeasFinish;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_postMeasFinish = value;
                }
            }
        }

        /// <summary>
        /// After of request proccess function.
        /// </summary>
        public Action<IDataDevReq> PostRequestProc
        {
            get
            {
                lock (m_lock)
                {
                    return m_postRequestProc;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_postRequestProc = value;
                }
            }
        }
        // Delegate----- END   -----

        private const int SW_DM_IDX = 0;
        /// <summary>
        /// Index into m_swTimeList; values 0, 1 and 2 match the order in which InitStopWatchs adds
        /// the stopwatches.
        /// </summary>
        private const int SW_PM_IDX = 1;
        private const int SW_MET_IDX = 2;

        // For debug
        private List<Stopwatch> m_swTimeList = new List<Stopwatch>();

        /// <summary>
        /// Set post init function.
        /// </summary>
        public Action<bool> PostInit;
        #endregion

        #region [ Method for outside call ]
        /// <summary>Set up main part information</summary>
        /// <param name="meas">Meas application UI</param>
        /// <return> Setup completion(TRUE:Success,FALSE:Failure)</return>
        public bool InitMeas(CCtrlMeas meas)
        {
            // Argument check
            if (meas == null)
            {
                throw new ArgumentNullException("meas is NULL.");
            }

            // State check
            if (MeasStat == E_MS_TASK_STAT.RUN)
            {
                // Reads the acknowledged state, so a RUN request that Execute has not yet applied
                // does not block it.
                m_wlog.LogErr("Cannot initialize because Run.");
                return false;
            }

            try
            {
                // Clears the stored condition. ClearCmd then drops the request command and the
                // measure list, while m_cmdInitSet and m_cmdMeasMain keep their values.
                m_meas = meas;
                m_condition = null;

                // Make commands
                ClearCmd();

                // Sets both states at once, so no reflection is pending and
                // CheckReflectStateTransition returns true straight away.
                InterStat = E_INTERNAL_STAT.INIT;
                SetMainStatBoth(E_MS_TASK_STAT.IDLE);

                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>Set measure condition</summary>
        /// <param name="condition">Measure condition</param>
        /// <returns>Success(true)/ Failure(false)</returns>
        public bool SetMeas(DataMeasCondition condition)
        {
            // Argument check
            if (condition == null)
            {
                throw new ArgumentNullException("condition is NULL.");
            }

            // State check
            if (InterStat == E_INTERNAL_STAT.MEAS)
            {
                // Refused while a run is active, so commands and parameters are never replaced
                // mid-sweep.
                m_wlog.LogErr("Failed set meas condition.");
                return false;
            }

            // The condition is stored first because SetMeterCommands passes m_condition to
            // CreateInitSetCmd and SetMeasConditions reads its MeasRefSettings.
            try
            {
                // Create new condition
                m_condition = new DataMeasCondition(condition);

                // Make commands
                if (!SetMeterCommands())
                {
                    m_wlog.LogErr("Failed set commands.");
                    return false;
                }

                // Set meas condition
                SetMeasConditions(m_condition.MeasRefSettings);

                // As in InitMeas, both states are set together so nothing waits for Execute to
                // reflect them.
                SetMainStatBoth(E_MS_TASK_STAT.IDLE);

                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>Start get meas value</summary>
        public void StartMeas()
        {
            // Runs entirely under m_lock so the loop never sees a half-reset run. It returns
            // silently when already measuring or when SetMeas has not built the parameters.
            lock (m_lock)
            {
                // Is it currently measuring?
                if (InterStat == E_INTERNAL_STAT.MEAS)
                {
                    return;
                }

                // Measurement condition check
                if (m_measParam == null)
                {
                    m_wlog.LogErr("Not set measure internal parameters.");
                    return;
                }


                // Measure set parameters
                m_measCount = 0;
                // Clearing this makes the next RunNormal call ExecInit again. That resets the
                // CCtrlMeas output, sets up the device and marks the first point for the request
                // query.
                m_isInitMeas = false;
                m_meas_errcode = E_MEAS_ERR.SUCCESS;
                m_measRepeatCount = 0;
                m_outputLcr = null;

                m_measRepetitionWaitMs = m_measParam.RepetitionWaitMs;
                // ResetIntervalTimer below stops the stopwatch, so IsCheckInterval lets the first
                // point through at once.
                m_measIntervalMs = m_measParam.IntervalMs;

                // Initialize timer
                ResetIntervalTimer();

                // Stop flag OFF
                IsExternalStop = false;
                // Both stop flags are cleared so a stop left over from a previous run does not end
                // this one on its first pass.
                IsInternalStop = false;

                // Warning Message reset
                m_warningMsg = "";

                // To measurement mode
                InterStat = E_INTERNAL_STAT.MEAS;
                // InterStat is set before RUN is requested. Only the request is written here, so
                // measuring starts on the second Execute pass, after the first pass has copied RUN
                // into the acknowledged state.
                SetMainStat(E_MS_TASK_STAT.RUN);
            }
        }

        /// <summary>Stop get meas value</summary>
        public void StopMeas()
        {
            // Only raises the flag. The run ends on a later pass, once GetSnapFinishInfo picks the
            // flag up and ExecJudgeFinish reports USER_STOP, unless an internal stop is also set.
            lock (m_lock)
            {
                IsExternalStop = true;
            }
        }

        /// <summary>Pause request</summary>
        /// <param name="isPause"></param>
        public void PauseMeas(bool isPause)
        {
            // Takes effect at the next Execute pass by skipping Run. The stopwatch keeps running
            // meanwhile, so after a pause longer than the interval the next point is due at once.
            lock (m_lock)
            {
                m_isPause = isPause;
            }
        }

        /// <summary>Release resources</summary>
        public void Release()
        {
            // Drops all four command references; TaskPostProc calls this when the task ends. A run
            // started afterwards fails in InitSetDevice with INTERNAL until SetMeas rebuilds the
            // commands.
            lock (m_lock)
            {
                m_cmdReq = null;
                m_cmdMeasList.Clear();
                m_cmdInitSet = null;
                m_cmdMeasMain = null;
            }
        }

        #region [ TaskCtrl.CTaskBase ]

        /// <summary>Task preprocessing</summary>
        /// <returns>Success(true)/ Failure(false)</returns>
        protected override bool TaskPreProc()
        {
            return true;
        }

        /// <summary>Task main processing</summary>
        /// <returns>Success(true)/ Failure(false)</returns>
        protected override bool TaskMainProc()
        {
            // Exceptions from Execute have already been logged on their way up and are logged
            // again here. They are turned into a false return to the base task instead of
            // propagating.
            try
            {
                // Execute
                Execute();

                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                return false;
            }
        }

        /// <summary>Task post processing</summary>
        /// <returns>Success(true)/ Failure(false)</returns>
        protected override bool TaskPostProc()
        {
            // Release
            Release();

            return true;
        }

        /// <summary>Get task name</summary>
        /// <returns>Task name</returns>
        protected override string GetTaskName()
        {
            return LOG_MOD_NAME;
        }

        /// <summary>Check State reflection completed</summary>
        /// <returns>State reflection completed(true)/ State reflection not completed(false)</returns>
        public bool CheckReflectStateTransition()
        {
            // True once Execute has applied the latest requested state. A caller can poll it after
            // StartMeas, or after a run ends, to know the loop has caught up.
            lock (m_lock)
            {
                if (m_measStat == m_measStatAck)
                {
                    return true;
                }

                return false;
            }
        }
        #endregion

        #endregion

        #region [ Private Method ]

        #region [ Execute Mode ]

        /// <summary>Execute by mode</summary>
        private void Execute()
        {
            try
            {
                // Both states are read together under the lock so the comparison uses a consistent
                // pair.
                E_MS_TASK_STAT _state, _measStatAck;
                lock (m_lock)
                {
                    _state = m_measStat;
                    _measStatAck = m_measStatAck;
                }

                // Do you reflect?
                if (_measStatAck != _state)
                {
                    // Execute per state
                    switch (_state)
                    {
                        // No state has entry work: every case only breaks, so a reflection pass
                        // copies the state into the acknowledged copy and measures nothing.
                        case E_MS_TASK_STAT.INIT:
                            break;
                        case E_MS_TASK_STAT.IDLE:
                            break;
                        case E_MS_TASK_STAT.RUN:
                            break;
                        default:
                            break;
                    }

                    // Reflect completed
                    SetMainStatAck(_state);
                }
                // If not, execute by mode
                else
                {
                    // Per state process
                    if (_measStatAck == E_MS_TASK_STAT.RUN && !m_isPause)
                    {
                        // Measures only when RUN is acknowledged and the pause flag is clear; a
                        // pass with INIT or IDLE acknowledged does nothing.
                        Run();
                    }
                }

            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }
        #endregion

        #region [ Execute Mode ]

        /// <summary>Run mode</summary>
        private void Run()
        {
            try
            {
                // A point is processed only while the internal state is MEAS.
                if (IsCanStart())
                {
                    // Run meas
                    RunNormal();
                }
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                throw;
            }
        }

        /// <summary>Normal run meas.</summary>
        private void RunNormal()
        {
            // Starts false so that a failed or throwing ExecInit leaves m_isInitMeas false through
            // the finally block.
            bool isInit = false;

            try
            {
                // Backup
                isInit = m_isInitMeas;

                // The snapshot comes before this pass's measurement. With Count 3, passes measure
                // points 0, 1 and 2, and the fourth pass sees count 3 and finishes the sweep.
                GetSnapFinishInfo();

                // Judge finish
                if (ExecJudgeFinish())
                {
                    // End process
                    ExecEndOrRepeat();
                    return;
                }

                // Is complete initial process
                if (!isInit)
                {
                    // Initialize measurement
                    if (!ExecInit())
                    {
                        // A failed init has already set the internal stop and error code, so the
                        // next pass ends the run with FAILED_MEAS.
                        return;
                    }
                    // The finally block stores this in m_isInitMeas even when the interval wait or
                    // the query below returns early.
                    isInit = true;
                }

                // Check measurement interval time
                if (!IsCheckInterval())
                {
                    // The point is not yet due; this pass ends and a later one retries.
                    return;
                }

                // Execute required query
                if (m_isFirstMeas)
                {
                    // The query runs only before the first point of a run. If it fails it sets the
                    // internal stop, and the run ends on the next pass without measuring.
                    if (!ExecQuery())
                    {
                        return;
                    }
                    m_wlog.LogTrc(string.Format("Start measurement. ({0})", m_condition.MeasModeInfo.MeasMode));
                }
                // Execute measurement
                ExecMeas();

                // Cleared after the first measurement whether it succeeded or not. Later sweeps of
                // the run rely on that single query.
                m_isFirstMeas = false;
                return;
            }
            catch (Exception e)
            {
                // Any exception marks the run failed with INTERNAL, so the next pass that reaches
                // RunNormal ends it. The exception is still rethrown to Run.
                m_wlog.LogErr(e);

                m_meas_errcode = E_MEAS_ERR.INTERNAL;
                IsInternalStop = true;
                throw;
            }
            finally
            {
                // Recover
                m_isInitMeas = isInit;
            }
        }

        /// <summary>Snapshot meas finish information processing</summary>
        private void GetSnapFinishInfo()
        {
            // Needs m_measParam; StartMeas returns without starting when it is null.
            lock (m_lock)
            {
                // Snapshot end information
                bool isExtStop = IsExternalStop;
                bool isIntStop = IsInternalStop;
                int count = m_measCount;
                int countMax = m_measParam.Count;
                E_MEAS_ERR errCode = m_meas_errcode;

                m_finishInfo = (isExtStop, isIntStop, count, countMax, errCode);
            }
        }

        /// <summary>
        /// In case of next measurement timing, return TRUE
        /// </summary>
        /// <returns>Success:TRUE</returns>
        private bool IsCheckInterval()
        {
            // RunNormal gets here only after IsCanStart has seen MEAS, so in practice
            // m_measIntervalMs applies rather than this default.
            int _intervalMs = m_measDefaultIntervalMs;

            lock (m_lock)
            {
                // While measuring
                if (InterStat == E_INTERNAL_STAT.MEAS)
                {
                    _intervalMs = m_measIntervalMs;
                }

                // Interval timer reset
                if (!m_swMeasInval.IsRunning)
                {
                    // First call after a reset: starts timing and allows the point immediately.
                    m_swMeasInval.Start();
                    m_elapsedTimeBk = 0;
                    return true;
                }

                // Get elapsed time
                var _elap = m_swMeasInval.Elapsed;
                // Time since the start of the last point slot.
                long difTime = (long)_elap.TotalMilliseconds - m_elapsedTimeBk;

                // Is measire time?
                if ((difTime < 0) || (_intervalMs < difTime))
                {
                    // Reset before-elapsed time
                    m_elapsedTimeBk = (long)_elap.TotalMilliseconds;

                    // Rounds the stored time down to a multiple of the interval so task-period
                    // jitter does not accumulate. With a 1000 ms interval, a pass at 1013 ms
                    // stores 1000, and the next point is due once elapsed exceeds 2000 ms, not
                    // 2013. A difference exactly equal to the interval still waits. A zero
                    // interval skips the rounding, avoiding a division by zero, and lets any
                    // positive difference through.
                    if (0 < _intervalMs)
                    {
                        m_elapsedTimeBk = (m_elapsedTimeBk / _intervalMs) * _intervalMs;
                    }
                    return true;
                }
                else
                {
                    // Wait
                    return false;
                }
            }
        }

        /// <summary>
        /// Reset interval timer
        /// </summary>
        private void ResetIntervalTimer()
        {
            lock (m_lock)
            {
                // Stops and zeroes the stopwatch, so IsCheckInterval takes its start branch on the
                // next call.
                m_swMeasInval.Reset();
                m_elapsedTimeBk = 0;
            }
        }

        /// <summary>
        /// Is measure start check.
        /// </summary>
        /// <returns>Can start:TRUE</returns>
        private bool IsCanStart()
        {
            lock (m_lock)
            {
                // MEAS is set only by StartMeas and cleared when ExecEndOrRepeat ends the run.
                if (InterStat == E_INTERNAL_STAT.MEAS)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>Execute get trigger, operation mode and master/slave information</summary>
        private bool ExecQuery()
        {
            // If no command, OK
            if (m_cmdReq == null)
            {
                // With no request command, a warning is logged, measurement continues as a success
                // and PostRequestProc is not called.
                m_wlog.LogWrn("Failed execute query not resiset device.");
                return true;
            }

            // Found resiset device, query to device
            bool ret = false;
            if (m_cmdReq.Execute())
            {
                ret = true;
            }
            else
            {
                // A failure stops the run with FAILED_GET_SETTINGS, but the output is still
                // fetched and forwarded below.
                m_wlog.LogErr("Warning request device info failed. (" + m_cmdReq.GetName() + ")");
                m_meas_errcode = E_MEAS_ERR.FAILED_GET_SETTINGS;
                IsInternalStop = true;
                ret = false;

            }

            // This is a direct cast: an output that is not an IDataDevReq throws
            // InvalidCastException, which RunNormal turns into an INTERNAL stop. A null output
            // passes through as null.
            m_reqDevData = (IDataDevReq)m_cmdReq.Output();
            PostRequestProc?.Invoke(m_reqDevData);
            

            return ret;
        }

        /// <summary>Initialize measure execute</summary>
        private bool ExecInit()
        {
            // Resets the CCtrlMeas output and marks the next measured point as first before the
            // device is set up.
            m_meas.InitMeasOutput();
            m_isFirstMeas = true;
            bool ret = true;

            // Device initialize/setting
            ret = InitSetDevice();

            // Invoked with the result on success and on failure. PostInit is a public field, not
            // behind m_lock.
            PostInit?.Invoke(ret);

            return ret;
        }

        /// <summary>Device initialize/setting</summary>
        /// <returns>Success(true)/ Failure(false)</returns>
        private bool InitSetDevice()
        {
            // Each failure has its own error code: missing command gives INTERNAL, CanExecute
            // false gives NOT_CONNECT, Execute false gives FAILED_INIT_SET, and an exception gives
            // INTERNAL. Exceptions are absorbed here and returned as false rather than rethrown.
            try
            {
                // Command empty check
                if (m_cmdInitSet == null)
                {
                    m_wlog.LogErr("Failed init/set device command is null.");
                    m_meas_errcode = E_MEAS_ERR.INTERNAL;
                    IsInternalStop = true;
                    return false;
                }

                // Could you execute?
                if (!m_cmdInitSet.CanExecute())
                {
                    m_wlog.LogErr("Failed init/set cannot execute. (" + m_cmdInitSet.GetName() + ")");
                    m_meas_errcode = E_MEAS_ERR.NOT_CONNECT;
                    IsInternalStop = true;
                    return false;
                }

                // Execute
                if (!m_cmdInitSet.Execute())
                {
                    m_wlog.LogErr("Failed init/set command execute. (" + m_cmdInitSet.GetName() + ")");
                    m_meas_errcode = E_MEAS_ERR.FAILED_INIT_SET;
                    IsInternalStop = true;
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                m_wlog.LogErr(e);
                m_meas_errcode = E_MEAS_ERR.INTERNAL;
                IsInternalStop = true;
                return false;
            }
        }

        /// <summary>Execute judge measure finish</summary>
        /// <returns>Finish(true)/ Continue(false)</returns>
        private bool ExecJudgeFinish()
        {
            // Do you have stop request(external/internal)?
            if (!m_finishInfo.isExtStop && !m_finishInfo.isIntStop)
            {
                // Do you reach maximum of measurement count?
                if (m_finishInfo.count < m_finishInfo.countMax)
                {
                    // The sweep continues only with no stop flag and the count below countMax.
                    // With countMax 5, count 4 continues and count 5 finishes; a stop flag
                    // finishes at once, even mid-sweep.
                    return false;
                }
            }

            // Create data of meas finish
            DataMeasFinish.E_ERR_TYPE errType = DataMeasFinish.E_ERR_TYPE.NONE;
            bool isStop = false;
            // An internal stop wins over an external one, so a finish with both flags set reports
            // FAILED_MEAS.
            if (m_finishInfo.isIntStop)
            {
                errType = DataMeasFinish.E_ERR_TYPE.FAILED_MEAS;
                isStop = true;
            }
            else
            {
                // External stop request?
                if (m_finishInfo.isExtStop)
                {
                    errType = DataMeasFinish.E_ERR_TYPE.USER_STOP;
                    isStop = true;
                }
                else
                {
                    // A normal end of sweep is not a stop, so the finish data reports success.
                    errType = DataMeasFinish.E_ERR_TYPE.NONE;
                    isStop = false;
                }
            }

            // Log output
            OutLogFinish(errType);

            // Create meas finish info
            var data = CreateMeasFinishOutput(m_outputLcr, isStop, errType, m_finishInfo.errCode);

            // Meas finish process
            PostMeasFinish?.Invoke(data);

            // Fires at the end of every sweep, including sweeps followed by a repeat. IsAllFinish
            // in the data says whether more sweeps follow; after a stop it can read false while
            // IsForceTerminate is true.
            return true;
        }

        /// <summary>Execute repeat or end</summary>
        private void ExecEndOrRepeat()
        {
            bool isEnd = false;

            lock (m_lock)
            {
                // A stop ends the run without counting the sweep. Otherwise the sweep is counted:
                // with Repeat 3, counts 1 and 2 start another sweep and count 3 ends the run, and
                // Repeat 0 or 1 ends it after the first sweep.
                if (m_finishInfo.isExtStop || m_finishInfo.isIntStop)
                {
                    isEnd = true;
                }
                else
                {
                    m_measRepeatCount++;

                    if (m_measParam.Repeat <= m_measRepeatCount)
                    {
                        isEnd = true;
                    }
                }

                // Repeat process
                if (!isEnd)
                {
                    // A repeat resets only the point count and the warning text. Device init,
                    // query result and interval timer carry over, so the first point of the next
                    // sweep waits a normal interval.
                    SetRepeatTrigger();
                }
                // End process
                else
                {
                    // Measurement state to initialize state
                    InterStat = E_INTERNAL_STAT.INIT;
                    // Only the requested state becomes IDLE; MeasStat keeps reading RUN until the
                    // next Execute pass reflects it.
                    SetMainStat(E_MS_TASK_STAT.IDLE);
                }
            }
           
        }

        /// <summary>Execute measure</summary>
        private void ExecMeas()
        {
            // Set measure parameter
            // Frequency
            double freq = 0.0;
            // Frequency choice: an empty list measures at 0.0, a list shorter than Count reuses
            // Freqs[0] for every point, and otherwise point n uses Freqs[n]. For example, Count 4
            // with four frequencies uses indices 0 to 3.
            if (0 < m_measParam.Freqs.Count)
            {
                // Repeat or not?
                if (m_measParam.Freqs.Count < m_measParam.Count)
                {
                    freq = m_measParam.Freqs[0];
                }
                else
                {
                    freq = m_measParam.Freqs[m_measCount];
                }
            }

            // Meas for LCR
            if (!MeasNormal(freq))
            {
                // A failed point sets the internal stop, so the run ends on the next pass. The
                // point count below still advances.
                m_wlog.LogErr("Failed measure normal.");
                m_meas_errcode = E_MEAS_ERR.FAILED_MEASURE;
                IsInternalStop = true;
            }

            // One point measurement ended
            m_measCount++;
        }
        #endregion

        #region [ Common Execute ]
        /// <summary>Output to log for finish</summary>
        /// <param name="errType">Error type</param>
        private void OutLogFinish(DataMeasFinish.E_ERR_TYPE errType)
        {
            // Log output
            if (errType == DataMeasFinish.E_ERR_TYPE.FAILED_MEAS)
            {
                m_wlog.LogErr("Abort measurement by error.");
            }
            else if (errType == DataMeasFinish.E_ERR_TYPE.USER_STOP)
            {
                m_wlog.LogTrc("Stop measurement.");
            }
            // Runs at every sweep end and reads the mode from m_condition, which SetMeas stores.
            m_wlog.LogTrc(string.Format("Finish measurement. ({0})", m_condition.MeasModeInfo.MeasMode));
        }

        /// <summary>Measure normal</summary>
        /// <param name="freq">Measure frequency</param>
        /// <returns>OK:TRUE</returns>
        private bool MeasNormal(double freq)
        {
            // Command empty check
            if (m_cmdMeasMain == null)
            {
                // Each failure before output calls PostProc with null so the receiver sees every
                // point's outcome. Each also sets its own error code and the internal stop.
                m_wlog.LogErr("Failed meas main command is null.");
                PostProc?.Invoke(null);
                m_meas_errcode = E_MEAS_ERR.INTERNAL;
                IsInternalStop = true;
                return false;
            }

            // Could you execute?
            if (!m_cmdMeasMain.CanExecute())
            {
                PostProc?.Invoke(null);
                m_meas_errcode = E_MEAS_ERR.NOT_CONNECT;
                IsInternalStop = true;
                return false;
            }

            // Set frequency
            m_cmdMeasMain.SetOption(freq);

            // Execute
            if (!m_cmdMeasMain.Execute())
            {
                // A failed execute whose output reports a stop counts as success: no error code,
                // no PostProc call, and m_outputLcr keeps the previous point's data.
                if (CheckStop(m_cmdMeasMain))
                {
                    m_wlog.LogInf("Stop meas execute. (" + m_cmdMeasMain.GetName() + ")");
                    return true;
                }

                m_wlog.LogErr("Failed meas execute. (" + m_cmdMeasMain.GetName() + ")");
                PostProc?.Invoke(null);
                m_meas_errcode = E_MEAS_ERR.FAILED_MEASURE;
                IsInternalStop = true;
                return false;
            }

            // Execute process
            var output = m_cmdMeasMain.Output() as CDevCmdBase.DataOutput;
            m_outputLcr = output;
            // NumberOfTimes is 1-based, so the first point of each sweep is numbered 1.
            if (output != null) output.MeasData.NumberOfTimes = m_measCount + 1;
            // PostProc receives the output before it is checked. A null output or a value error is
            // still delivered, and the run then stops.
            PostProc?.Invoke(output);

            // Get measure data
            if (output == null)
            {
                m_wlog.LogErr("Meas output is null. (" + m_cmdMeasMain.GetName() + ")");
                m_meas_errcode = E_MEAS_ERR.FAILED_MEASURE;
                IsInternalStop = true;
                return false;
            }

            // Check status of measure data
            if (CheckMeasValueStatus(output.MeasData))
            {
                // CheckMeasValueStatus returns true for an error; warnings and successes return
                // false and the point counts as good.
                m_wlog.LogErr("Meas output value error. (" + m_cmdMeasMain.GetName() + ")");
                m_meas_errcode = E_MEAS_ERR.FAILED_MEASURE;
                IsInternalStop = true;
                return false;
            }

            return true;
        }

        /// <summary>Check stop</summary>
        /// <param name="cmdMeas">Meas command</param>
        /// <returns>Execute successful !</returns>
        private bool CheckStop(IDevCmd cmdMeas)
        {
            // Reads the main measure command's output through an as-cast. MeasNormal calls this
            // only after that command's Execute has failed.
            return (m_cmdMeasMain.Output() as CDevCmdBase.DataOutput).CheckStop();
        }

        /// <summary>
        /// Measure value status check.
        /// </summary>
        /// <param name="measData">Meas data</param>
        /// <returns>Normal:TRUE</returns>
        private bool CheckMeasValueStatus(DataCtrlMeas measData)
        {
            // Only LCR data whose IsSet returns true is checked; unset data counts as no error.
            // CDevStatMgr maps the raw status to a common status and a message.
            var status = E_STATUS.SUCCESS;
            var errMsg = "";
            bool isError = false;

            // LCR
            if (measData.LcrData.IsSet())
            {
                status = CDevStatMgr.GetStatus(measData.LcrData.Status);
                errMsg = CDevStatMgr.GetMeasStatMsg(measData.LcrData.Status);
                if (CheckMeasValueError(status, errMsg))
                {
                    isError = true;
                }
            }
            return isError;
        }

        /// <summary>
        /// Common process for measure value error.
        /// </summary>
        /// <param name="commonStat">Common status</param>
        /// <param name="errMsg">Error message</param>
        /// <returns>Normal:True</returns>
        private bool CheckMeasValueError(E_STATUS commonStat, string errMsg)
        {
            bool isError = false;
            var beforeWrnMsg = m_warningMsg;

            // SUCCESS clears the text; WARNING sets it without reporting an error; ERROR and any
            // unlisted status set it and report an error.
            switch (commonStat)
            {
                case E_STATUS.SUCCESS:
                    m_warningMsg = "";
                    isError = false;
                    break;
                case E_STATUS.WARNING:
                    m_warningMsg = "Occur measurement value warning. (" + errMsg + ")";
                    isError = false;
                    break;
                case E_STATUS.ERROR:
                default:
                    m_warningMsg = "Occur measurement value error. (" + errMsg + ")";
                    isError = true;
                    break;
            }

            // Output log
            if (!String.IsNullOrEmpty(m_warningMsg))
            {
                // Previous warning message is different ?
                if (beforeWrnMsg != m_warningMsg)
                {
                    // Logged only when the text changes, so a warning repeated on consecutive
                    // points is written once. For example, warnings W, W, success, W are logged at
                    // points 1 and 4.
                    m_wlog.LogWrn(m_warningMsg);
                }
            }

            return isError;
        }

        /// <summary>Create meas finish output</summary>
        /// <param name="output">Output data LCR/meter</param>
        /// <param name="isStop">Stop true/None false</param>
        /// <param name="errType">Error type</param>
        /// <param name="errCode">Error code</param>
        /// <returns>Meas finish output information</returns>
        private DataMeasFinish CreateMeasFinishOutput(CDevCmdBase.DataOutput output, bool isStop, DataMeasFinish.E_ERR_TYPE errType, E_MEAS_ERR errCode)
        {
            // Any stop, user or internal, gives IsSuccess false and IsForceTerminate true.
            // CurrentRepeatCount is 1-based because ExecEndOrRepeat increments m_measRepeatCount
            // only after this data is built: the first sweep reports 1.
            return new DataMeasFinish()
            {
                IsSuccess = !isStop,
                IsForceTerminate = isStop,
                ErrType = errType,
                ErrCode = errCode,
                OutputData = output,
                RepeatCountMax = m_measParam.Repeat,
                CurrentRepeatCount = (m_measRepeatCount + 1),
            };
        }
        #endregion


        #region [ Meas Commands ]

        /// <summary>Make meter commands</summary>
        private bool SetMeterCommands()
        {
            // All three commands are created for DNO_LCR_MET through CCtrlMeas, so InitMeas must
            // have stored m_meas first. The lock keeps the loop from reading a half-replaced set.
            lock (m_lock)
            {
                // Release
                m_cmdReq = null;
                m_cmdMeasList.Clear();

                // Initialize/setting command
                m_cmdInitSet = m_meas.CreateInitSetCmd(E_DEVTYP_NO.DNO_LCR_MET, null, m_condition);

                // Required command
                m_cmdReq = m_meas.CreateReqCmd(E_DEVTYP_NO.DNO_LCR_MET, null);

                // Meas command
                m_cmdMeasMain = m_meas.CreateMeasCmd(E_DEVTYP_NO.DNO_LCR_MET, null);
                m_cmdMeasList.Add(E_DEVTYP_NO.DNO_LCR_MET, m_cmdMeasMain);

                return true;
            }
        }
        /// <summary>Clear commands</summary>
        private void ClearCmd()
        {
            // Leaves m_cmdInitSet and m_cmdMeasMain set; Release clears all four.
            lock (m_lock)
            {
                m_cmdMeasList.Clear();
                m_cmdReq = null;
            }
        }

        /// <summary>Set repeat trigger</summary>
        private void SetRepeatTrigger()
        {
            // Called under ExecEndOrRepeat's lock. Clearing the text makes the first warning of
            // the new sweep log again.
            m_measCount = 0;
            m_warningMsg = "";
        }

        #endregion

        #region [ Measure condition ]

        /// <summary>Set measure condition</summary>
        /// <param name="settings">measure settings</param>
        private void SetMeasConditions(DataMeasRefSetup settings)
        {
            // Builds a fresh parameter object on each call. Freqs comes from
            // CMathFunc.LogInterpolation between the start and stop frequencies with Num requested
            // points, and Count is Num, so ExecMeas takes one list entry per point. MeasInterval
            // is multiplied by 1000, so 2 gives 2000 ms between points; RepetitionWaitMs is always
            // 0.
            m_measParam = new DataMeasModeParam();

            // Frequency
            DataMeasRefSetupSweepSettings sweepSettings = settings.SweepSettings;
            m_measParam.Freqs = CMathFunc.LogInterpolation(sweepSettings.StartFrequency, sweepSettings.StopFrequency, sweepSettings.Num);

            // Frequency setting time -> ms
            m_measParam.IntervalMs = sweepSettings.MeasInterval * 1000;

            // Number of sweeps
            m_measParam.Count = sweepSettings.Num;

            // Number of measurement repetitions
            m_measParam.Repeat = sweepSettings.ReapetionCount;

            // Measretion repatition wait time(ms)
            m_measParam.RepetitionWaitMs = 0;
        }

        /// <summary>Measure execute parameters</summary>
        public class DataMeasModeParam
        {
            /// <summary>Time interval of each measurement point</summary>
            public int IntervalMs { get; set; }

            /// <summary>Repetition interval time between measurements</summary>
            public int RepetitionWaitMs { get; set; }

            /// <summary>Swept frequency list</summary>
            public List<double> Freqs { get; set; } = new List<double>();

            /// <summary>Number of measurements</summary>
            public int Count { get; set; } = 1;

            /// <summary>Number of measurement repetitions</summary>
            public int Repeat { get; set; } = 1;
        }

        #endregion

        #region [ Set main state ]

        /// <summary>Set main state</summary>
        /// <param name="stat">State</param>
        private void SetMainStat(E_MS_TASK_STAT stat)
        {
            // Writes only the request; Execute acknowledges it on its next pass.
            lock (m_lock)
            {
                m_measStat = stat;
            }
        }

        /// <summary>Set state of confirmation reflect</summary>
        /// <param name="stat">State</param>
        private void SetMainStatAck(E_MS_TASK_STAT stat)
        {
            lock (m_lock)
            {
                m_measStatAck = stat;
            }
        }

        /// <summary>Same settings</summary>
        /// <param name="stat">State</param>
        private void SetMainStatBoth(E_MS_TASK_STAT stat)
        {
            // Both are set under one lock so no Execute pass can see them differ. The nested locks
            // re-enter the same monitor.
            lock (m_lock)
            {
                SetMainStat(stat);
                SetMainStatAck(stat);
            }
        }

        #endregion

        #region [ Stopwatchs ]

        /// <summary>Initialize stopwatchs</summary>
        [Conditional("DEBUG_PRINT_EXEC_TIME")]
        private void InitStopWatchs()
        {
            // Sweep/PM
            m_swTimeList.Add(new Stopwatch());      // DM
            // Added in DM, PM, MET order to match SW_DM_IDX, SW_PM_IDX and SW_MET_IDX.
            m_swTimeList.Add(new Stopwatch());      // PM
            m_swTimeList.Add(new Stopwatch());      // MET
        }

        /// <summary>Start</summary>
        [Conditional("DEBUG_PRINT_EXEC_TIME")]
        private void StartSw(int idx)
        {
            // ConditionalAttribute compiles calls to these methods only where
            // DEBUG_PRINT_EXEC_TIME is defined. StartSw and StopSw index the list, so
            // InitStopWatchs has to run first.
            m_swTimeList[idx].Restart();
        }

        /// <summary>Stop</summary>
        [Conditional("DEBUG_PRINT_EXEC_TIME")]
        private void StopSw(int idx, string name)
        {
            m_swTimeList[idx].Stop();
        }
        #endregion

        #endregion

        #region Localtype

        /// <summary>State of constraint body</summary>
        public enum E_MS_TASK_STAT
        {
            /// <summary>
            /// The public state reported through MeasStat; only IDLE and RUN are set by the methods
            /// here.
            /// </summary>
            INIT = 0,
            IDLE,
            RUN
        }

        /// <summary>Internal processing state</summary>
        private enum E_INTERNAL_STAT
        {
            NONE = 0,
            INIT,
            /// <summary>
            /// MEAS marks an active run; InitMeas and the end of a run set INIT.
            /// </summary>
            MEAS,
        }

        #endregion
    }
}
