using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Device command infomation.
    /// </summary>
    internal class CDevCommandInfo
    {
        #region [ Properties ]

        /// <summary>
        /// After of command proccess function.
        /// </summary>
        public Action<IDataDevOutput> PostProc
        {
            // Null unless assigned, so callers must check before invoking it.
            get;
            set;
        }
        #endregion
    }
}
