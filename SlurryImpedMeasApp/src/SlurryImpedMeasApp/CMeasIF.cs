/*
 * Device-link status values and the internal contracts of a measurement run: an adapter that
 * writes one result into DataCtrlMeas, a frequency lookup by point index, and callbacks notified
 * at start, while waiting for a trigger, and on request, measurement and finish data.
 */
namespace SlurryImpedMeasApp
{
#region 列挙体
    /// <summary>COMM-IFのステータス</summary>
    public enum E_DEV_STAT
    {
        /// <summary>不明な状態</summary>
            DST_UNKNOWN
        /// <summary>機器から切断された状態</summary>
        ,   DST_NULL
        /// <summary>初期化された状態</summary>
        ,   DST_INIT
        /// <summary>機器に接続された状態</summary>
        ,   DST_CONNECT
        ,   DST_STARTOUT
        ,   DST_SET
        ,   DST_MEAS
        ,   DST_MEAS_FAILED
    }

    internal interface IDevAdapter
    {
        bool Measure(DataCtrlMeas result);
    }

    public interface IMeasStorage
    {
        double GetFrequency(int index);
    }


    internal interface ICtrlMeasFunction
    {
        /// <summary>
        /// The flag reports whether device initialisation succeeded, so start handling can branch
        /// on it.
        /// </summary>
        void Post_Start(bool isSuccessInitDevice);
        void WaitingTrigger(E_MEAS_TRIGGER trigger, DataMeasTrigProgMonitor data);
        void Post_Request(IDataDevReq reqData);
        void Post_Meas(IDataDevOutput measOutput);
        void Post_Finish(IDataDevOutput finishInfo);
    }

#endregion
}
