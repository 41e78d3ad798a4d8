/*
 * Defines plain data carriers that are passed to and returned from device operations. The empty
 * request, the LCR meter settings request and the low-resistance meter settings request each
 * implement both IDataDevReq and IDataDevOutput, so one object can be sent as a request and then
 * report the outcome through IsSuccess. Setting values are held as strings that start as "", so an
 * unset field is empty rather than null. The ToString overrides join IsSuccess and each setting as
 * name=value pairs separated by commas. DataMeasTrigProgMonitor carries the remaining time and the
 * change since the previous value during a triggered measurement. DataCalibResult reports a
 * calibration outcome for one device number, which starts as E_DEVTYP_NO.DNO_NON until assigned.
 */
using System;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// 空のリクエスト
    /// </summary>
    class DataReqNull : IDataDevReq, IDataDevOutput
    {
        //=======================================================================
        // IDataDevOutput Member
        //=======================================================================
        public bool IsSuccess { get; set; }
    }

    /// <summary>
    /// LCR settings
    /// </summary>
    class DataReqLcrSettings : IDataDevReq, IDataDevOutput
    {
        //=======================================================================
        // IDataDevOutput Member
        //=======================================================================
        public bool IsSuccess { get; set; }

        //=======================================================================
        // DataReqLcrSettings Member
        //=======================================================================

        /// <summary>
        /// モニタ動作レベル
        /// </summary>
        public string Lev { get; set; } = "";

        /// <summary>
        /// 測定モード
        /// </summary>
        public string LevVolt { get; set; } = "";

        /// <summary>
        /// OSC電圧値
        /// </summary>
        public string LevCVolt { get; set; } = "";

        /// <summary>
        /// OSC電流値
        /// </summary>
        public string LevCCurr { get; set; } = "";

        /// <summary>
        /// 基本データ確定
        /// </summary>
        public string RangAuto { get; set; } = "";

        /// <summary>
        /// レンジ
        /// </summary>
        public string Range { get; set; } = "";

        /// <summary>
        /// 表示速度
        /// </summary>
        public string Speed { get; set; } = "";

        /// <summary>
        /// ケーブル長補正
        /// </summary>
        public string CorrCabl { get; set; } = "";

        /// <summary>
        /// OPEN補正
        /// </summary>
        public string CorrOpen { get; set; } = "";

        /// <summary>
        /// SHORT補正
        /// </summary>
        public string CorrShort { get; set; } = "";

        /// <summary>
        /// Builds one comma-separated line with no spaces. For example, IsSuccess true, Lev "1" and
        /// every other field empty gives "IsSuccess=True,Lev=1,LevVolt=,LevCVolt=,...,CorrShort=",
        /// so unset settings still appear with nothing after the equals sign.
        /// </summary>
        public override string ToString()
        {
            // IsSuccess goes through string.Format, so the bool prints as True or False; the
            // string settings are concatenated directly.
            return string.Format("{0}={1},", "IsSuccess", this.IsSuccess) +
                    "Lev=" + Lev +
                    ",LevVolt=" + LevVolt +
                    ",LevCVolt=" + LevCVolt +
                    ",LevCCurr=" + LevCCurr +
                    ",RangAuto=" + RangAuto +
                    ",Range=" + Range +
                    ",Speed=" + Speed +
                    ",CorrCabl=" + CorrCabl +
                    ",CorrOpen=" + CorrOpen +
                    ",CorrShort=" + CorrShort;
        }
    }
    
    /// <summary>
    /// 低抵抗計 settings
    /// </summary>
    class DataReqRmSettings : IDataDevReq, IDataDevOutput
    {
        //=======================================================================
        // IDataDevOutput Member
        //=======================================================================
        public bool IsSuccess { get; set; }
        
        //=======================================================================
        // DataReqRmSettings Member
        //=======================================================================
        /// <summary>
        /// 測定レンジレンジ
        /// </summary>
        public string RangAuto { get; set; } = "";
        
        /// <summary>
        /// コアレンジ
        /// </summary>
        public string Range { get; set; } = "";

        /// <summary>
        /// 測定レート
        /// </summary>
        public string Speed { get; set; } = "";

        /// <summary>
        /// 補正値設定
        /// ※0固定指示あり
        /// </summary>
        public string AdjStat { get; set; } = "";
        
        /// <summary>
        /// Same layout as the LCR settings string, but with only the four low-resistance meter
        /// fields after IsSuccess.
        /// </summary>
        public override string ToString()
        {
            // Fields are added in declaration order, and there is no trailing comma after AdjStat.
            return string.Format("{0}={1},", "IsSuccess", this.IsSuccess) +
                    "RangAuto=" + RangAuto +
                    ",Range=" + Range +
                    ",Speed=" + Speed +
                    ",AdjStat=" + AdjStat;
        }
    }

    /// <summary>
    /// トリガ測定の状態監視データ
    /// </summary>
    public class DataMeasTrigProgMonitor
    {
        /// <summary>
        /// 取得終了までの残り時間(s)
        /// </summary>
        public int LeftTimeS { get; set; }

        /// <summary>
        /// 前回の測定値と比較した時の変化値が有効か(true:有効)
        /// </summary>
        public bool IsValidFlucation { get; set; }

        /// <summary>
        /// 前回の測定値と比較した時の変化値(μM)
        /// </summary>
        public double FlucationUM { get; set; }

        /// <summary>
        /// Prints the three progress values as name=value pairs. The double FlucationUM uses its
        /// default ToString form, and IsValidFlucation tells a reader whether that value should be
        /// taken into account.
        /// </summary>
        public override string ToString()
        {
            // The last pair has no trailing comma, unlike the first two.
            return string.Format("{0}={1},",  "LeftTimeS", this.LeftTimeS) +
                string.Format("{0}={1},", "IsValidFlucation", this.IsValidFlucation) +
                string.Format("{0}={1}", "FlucationUM", this.FlucationUM);
        }
    }

    /// <summary>
    /// 校正用のリザルトデータ
    /// </summary>
    public class DataCalibResult: IDataDevOutput
    {
        //=======================================================================
        // IDataDevOutput Member
        //=======================================================================
        public bool IsSuccess { get; set; }

        //=======================================================================
        // DataCalibResult Member
        //=======================================================================

        /// <summary>
        /// 比較対照のデバイスNo
        /// </summary>
        public E_DEVTYP_NO DevNo { get; set; } = E_DEVTYP_NO.DNO_NON;

        /// <summary>
        /// 校正の動作状態か
        /// </summary>
        public bool IsRunning { get; set; }
    }
}
