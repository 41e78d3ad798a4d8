namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Meas finish output information.
    /// </summary>
    internal class DataMeasFinish : IDataDevOutput
    {
        /// <summary>
        /// Get/set success.
        /// </summary>
        public bool IsSuccess
        {
            // False after any stop, whether by the user or by an error. It is true only when the
            // sweep reached its point count.
            get;
            set;
        }

        /// <summary>
        /// Is force terminate?
        /// </summary>
        public bool IsForceTerminate
        {
            // CTaskMeas always sets this to the inverse of IsSuccess.
            get;
            set;
        }

        /// <summary>
        /// Is all finish?
        /// </summary>
        public bool IsAllFinish
        {
            get
            {
                // True on the last sweep. Example: RepeatCountMax 3 and the third report's
                // CurrentRepeatCount 3 give true. It stays false for a run ended early by a stop.
                return RepeatCountMax <= CurrentRepeatCount;
            }
        }

        /// <summary>
        /// Error type of meas finish.
        /// </summary>
        public E_ERR_TYPE ErrType
        {
            get;
            set;
        }

        /// <summary>
        /// Error code.
        /// </summary>
        public E_MEAS_ERR ErrCode
        {
            get;
            set;
        }

        /// <summary>
        /// Failed or success measure data LCR meter.
        /// </summary>
        public CDevCmdBase.DataOutput OutputData
        {
            get;
            set;
        }

        /// <summary>
        /// Repeat count max.
        /// </summary>
        public int RepeatCountMax
        {
            get;
            set;
        }

        /// <summary>
        /// Current repeat count;
        /// </summary>
        public int CurrentRepeatCount
        {
            get;
            set;
        }

        /// <summary>
        /// From application, Error type of meas finish.
        /// </summary>
        public enum E_ERR_TYPE
        {
            /// <summary>
            /// Success
            /// </summary>
            NONE = 0,

            /// <summary>
            /// Failed measure
            /// </summary>
            FAILED_MEAS,

            /// <summary>
            /// User stop
            /// </summary>
            USER_STOP,
        }
    }
}
