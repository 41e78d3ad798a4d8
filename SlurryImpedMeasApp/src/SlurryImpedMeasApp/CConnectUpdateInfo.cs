using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// Connect/Disconnect device information.
    /// </summary>
    internal class CConnectUpdateInfo
    {
        /// <summary>
        /// Get/set screen.
        /// </summary>
        public Action<CConnScreenInfo> Screen
        {
            // This is a callback, not a screen object. It is null until assigned, so callers must
            // check before invoking it.
            get;
            set;
        }

        /// <summary>
        /// Get/set error code.
        /// </summary>
        public E_ERR_CONN_CODE ErrCode
        {
            get;
            set;
        }

        /// <summary>
        /// Connect result.
        /// </summary>
        public bool IsConnect
        {
            get;
            set;
        }

        /// <summary>
        /// For previous connected device.
        /// </summary>
        public DataDevInfo PrevConnect
        {
            get;
            set;
        }
    }
}
