/*
 * Holds what the monitor panel shows: numeric load and displacement readings, their formatted
 * display and error strings, five calibration-history strings and the load unit. Assigning
 * ValuePress or ValueDisp stores the number and then rebuilds its display string. double.MinValue
 * is the "unknown" marker and shows as "---"; any other value uses its ToString text. The setters
 * add "kN" or "MPa" to the load, depending on EUnitWait, and always add "mm" to the displacement.
 * Every reading property is marked XmlIgnore, so under XmlSerializer only the history strings and
 * the unit are stored; Copy likewise transfers only those.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace SlurryImpedMeasApp
{
    /// <summary>
    /// モニタ表示制御
    /// </summary>
    public class DataMonitor : DataCommon<DataMonitor>
    {
        /// <summary>
        /// double.MinValue is an exact value, so the setters can detect "unknown" with a plain ==
        /// comparison.
        /// </summary>
        public const double     UNKNOWN_VALUE_PRESS_D   = double.MinValue;                // 不明
        /// <summary>
        /// Shown in place of a number; the setters append the unit, giving for example "--- kN".
        /// </summary>
        public const string     UNKNOWN_VALUE_PRESS     = "---";                          // 不明
        public const double     UNKNOWN_VALUE_DISP_D    = double.MinValue;                // 不明
        public const string     UNKNOWN_VALUE_DISP      = "---";                          // 不明

        // [Notify] CalibrationHistoryInit

        /// <summary>
        /// 変位センサゼロ点補正履歴表示値初期化
        /// </summary>
        public string CalibrationHistoryInit
        {
            get
            {
                return m_calibrationHistoryInit;
            }
            set
            {
                // Stored through DataCommon's SetProperty, like every other property here.
                SetProperty(ref m_calibrationHistoryInit, value);
            }
        }

        // [Notify] CalibrationHistoryOpen

        /// <summary>
        /// LCRメータオープン補正履歴表示値
        /// </summary>
        public string CalibrationHistoryOpen
        {
            get
            {
                return m_calibrationHistoryOpen;
            }
            set
            {
                SetProperty(ref m_calibrationHistoryOpen, value);
            }
        }

        // [Notify] CalibrationHistoryShort

        /// <summary>
        /// LCRメータショート補正履歴表示値
        /// </summary>
        public string CalibrationHistoryShort
        {
            get
            {
                return m_calibrationHistoryShort;
            }
            set
            {
                SetProperty(ref m_calibrationHistoryShort, value);
            }
        }

        // [Notify] CalibrationHistoryLoadCell

        /// <summary>
        /// ロードセルゼロ点補正履歴表示値
        /// </summary>
        public string CalibrationHistoryLoadCell
        {
            get
            {
                return m_calibrationHistoryLoadCell;
            }
            set
            {
                SetProperty(ref m_calibrationHistoryLoadCell, value);
            }
        }

        // [Notify] CalibrationHistoryThickness

        /// <summary>
        /// ゲージ長計測履歴表示値
        /// </summary>
        public string CalibrationHistoryThickness
        {
            get
            {
                return m_calibrationHistoryThickness;
            }
            set
            {
                SetProperty(ref m_calibrationHistoryThickness, value);
            }
        }

        private string m_calibrationHistoryInit;
        private string m_calibrationHistoryOpen;
        private string m_calibrationHistoryShort;
        private string m_calibrationHistoryLoadCell;
        private string m_calibrationHistoryThickness;

        // Valueは、数値のみ
        // Strは、 "---" or "Value unit" or "Error unit"

        // [Notify] ValuePress

        /// <summary>
        /// 荷重数値
        /// </summary>
        [XmlIgnore]
        public double ValuePress
        {
            get
            {
                return m_valuePress;
            }
            set
            {
                // The number is stored first, and the display string is then rebuilt from it.
                SetProperty(ref m_valuePress, value);

                if(UNKNOWN_VALUE_PRESS_D == value)
                {
                    // With the default unit this shows "--- kN", or "--- MPa" when EUnitWait is
                    // UNIT_PA.
                    SetStrValuePress(UNKNOWN_VALUE_PRESS);
                }
                else
                {
                    // Uses the default ToString under the current culture, with no rounding; for
                    // example, 12.5 displays as "12.5 kN". Any earlier error text is cleared by
                    // the non-error path.
                    SetStrValuePress(value.ToString());
                }
            }
        }
        // - Notifyあり

        // [Notify] StrValuePress
        /// <summary>
        /// 荷重表示用
        /// </summary>
        [XmlIgnore]
        public string StrValuePress
        {
            get
            {
                return m_strValuePress;
            }
            set
            {
                SetProperty(ref m_strValuePress, value);
            }
        }
        // - Notifyあり
        // - 内部データから生成

        // [Notify] StrErrorPress
        /// <summary>
        /// 荷重エラー表示用
        /// </summary>
        [XmlIgnore]
        public string StrErrorPress
        {
            get
            {
                return m_strErrorPress;
            }
            set
            {
                // Filled only by SetStrValuePress in error mode and emptied by its normal mode.
                SetProperty(ref m_strErrorPress, value);
            }
        }
        // - Notifyあり
        // - StrValuePressから変換
        
        // ----------------
        
        // [Notify] ValueDisp

        /// <summary>
        /// 変位数値
        /// </summary>
        [XmlIgnore]
        public double ValueDisp
        {
            get
            {
                return m_valueDisp;
            }
            set
            {
                // Same pattern as ValuePress: store the number first, then rebuild the display
                // string.
                SetProperty(ref m_valueDisp, value);

                if (UNKNOWN_VALUE_DISP_D == value)
                {
                    SetStrValueDisp(UNKNOWN_VALUE_DISP);
                }
                else
                {
                    // No rounding is applied here; for example, 0.25 becomes "0.25 mm".
                    // StrValueDispRaw is not changed by this setter.
                    SetStrValueDisp(value.ToString());
                }
            }
        }
        // - Notifyあり

        // [Notify] StrValueDisp
        /// <summary>
        /// 変位(小数第2)文字列
        /// </summary>
        [XmlIgnore]
        public string StrValueDisp
        {
            get
            {
                return m_strValueDisp;
            }
            set
            {
                SetProperty(ref m_strValueDisp, value);
            }
        }
        // - Notifyあり
        // - 内部データから生成

        // [Notify] StrErrorDisp
        /// <summary>
        /// 変位エラー表示用
        /// </summary>
        [XmlIgnore]
        public string StrErrorDisp
        {
            get
            {
                return m_strErrorDisp;
            }
            set
            {
                // Filled only by SetStrValueDisp in error mode and emptied by its normal mode.
                SetProperty(ref m_strErrorDisp, value);
            }
        }
        // - Notifyあり
        // - StrValueDispから変換

        // [Notify] StrValueDispRaw
        /// <summary>
        /// 変位 文字列
        /// </summary>
        [XmlIgnore]
        public string StrValueDispRaw
        {
            get
            {
                return m_strValueDispRaw;
            }
            set
            {
                // Set only through SetStrValueDispRaw or by direct assignment; ValueDisp never
                // updates it.
                SetProperty(ref m_strValueDispRaw, value);
            }
        }
        // - Notifyあり
        // - 内部データから生成
        
        /// <summary>
        /// 単位
        /// </summary>
        public E_UNIT_OF_WAIT EUnitWait {
            get
            {
                return m_eUnitWait;
            }
            set
            {
                // The unit is stored before the load string is checked, so the rebuild below uses
                // the new unit.
                SetProperty(ref m_eUnitWait, value); 
                
                // Only an unknown load is rebuilt here. A known value keeps its old unit suffix
                // until ValuePress is assigned again.
                if(UNKNOWN_VALUE_PRESS_D == ValuePress)
                {
                    SetStrValuePress(UNKNOWN_VALUE_PRESS);
                }
            }
        }

        /// <summary>
        /// Each string is preset to what the setters would build for an unknown reading in kN and
        /// mm.
        /// </summary>
        private double m_valuePress = UNKNOWN_VALUE_PRESS_D;
        private string m_strValuePress = "--- kN";
        private string m_strErrorPress = "";

        private double m_valueDisp = UNKNOWN_VALUE_DISP_D;
        private string m_strValueDisp = "--- mm";
        private string m_strErrorDisp = "";

        private string m_strValueDispRaw = "--- mm";
        
        // 単位
        private E_UNIT_OF_WAIT m_eUnitWait;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataMonitor() : base()
        {
        }
        
        /// <summary>
        /// 計測荷重 表示用文字列設定　kN固定
        /// </summary>
        /// <param name="value">表示数値</param>
        /// <param name="isError">true:エラー表示</param>
        public void SetStrValuePress(String value, Boolean isError = false)
        {
            // Null or empty input is shown as unknown. The recursive call passes "---", which is
            // not empty, so it returns after one level; isError is dropped, so the error string is
            // cleared.
            if(String.IsNullOrEmpty(value))
            {
                SetStrValuePress(UNKNOWN_VALUE_PRESS);
                return;
            }

            // 単位
            String strUnit = "kN";

            // Only UNIT_PA switches the suffix to MPa; every other unit value shows kN.
            if(E_UNIT_OF_WAIT.UNIT_PA == EUnitWait)
            {
                strUnit = "MPa";
            }
            
            if (isError)
            {
                // In error mode the reading shows as "--- kN" and the given text moves to
                // StrErrorPress. For example, "OVER" with isError gives "--- kN" and "OVER".
                StrValuePress = UNKNOWN_VALUE_PRESS + " " + strUnit;
                StrErrorPress = value;   // 前面数値をError表示
            }
            else
            {
                // The error text is cleared before the value is written, so a normal reading
                // removes any earlier error.
                StrErrorPress = "";
                StrValuePress = value + " " + strUnit;
            }
        }

        /// <summary>
        /// 変位計 Mm 表示用文字列設定　Mm固定
        /// </summary>
        /// <param name="value">表示数値</param>
        /// <param name="isError">true:エラー表示</param>
        public void SetStrValueDisp(String value, Boolean isError = false)
        {
            // Null or empty input becomes "--- mm" through one recursive call, which leaves the
            // error string cleared.
            if(String.IsNullOrEmpty(value))
            {
                SetStrValueDisp(UNKNOWN_VALUE_DISP);
                return;
            }

            if (isError)
            {
                // In error mode the passed text is shown in StrErrorDisp and the value reads "---
                // mm".
                StrValueDisp = UNKNOWN_VALUE_DISP + " mm";
                StrErrorDisp = value;   // 前面数値をError表示
            }
            else
            {
                StrErrorDisp = "";
                StrValueDisp = value + " mm";
            }
        }

        /// <summary>
        /// 変位計補正前 Mm 表示用文字列設定　Mm固定
        /// </summary>
        /// <param name="value">表示数値</param>
        /// <param name="isError">true:エラー表示</param>
        public void SetStrValueDispRaw(String value, Boolean isError = false)
        {
            // Null or empty input becomes "--- mm" through one recursive call.
            if (String.IsNullOrEmpty(value))
            {
                SetStrValueDispRaw(UNKNOWN_VALUE_DISP);
                return;
            }

            // The raw string has no error field, so in error mode the passed text is not kept;
            // only "--- mm" is shown.
            if (isError)
            {
                StrValueDispRaw = UNKNOWN_VALUE_DISP + " mm";
            }
            else
            {
                StrValueDispRaw = value + " mm";
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            this.CalibrationHistoryInit = "";
            this.CalibrationHistoryOpen = "";
            this.CalibrationHistoryShort = "";
            this.CalibrationHistoryLoadCell = "";
            this.CalibrationHistoryThickness = "";
            
            // At this point the setter builds the unknown string with whatever unit is current.
            // The EUnitWait assignment below then rebuilds it, so the load string ends with the
            // UNIT_N suffix, kN.
            this.ValuePress = UNKNOWN_VALUE_PRESS_D;
            this.StrErrorPress = "";
            this.ValueDisp = UNKNOWN_VALUE_DISP_D;
            this.StrErrorDisp = "";
            // Set directly to "", not to the "--- mm" that the field starts with.
            this.StrValueDispRaw = "";

            // Assigned after ValuePress so the unit setter rebuilds the still-unknown load string
            // with the reset unit.
            this.EUnitWait = E_UNIT_OF_WAIT.UNIT_N;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">値</param>
        public override void Copy(DataMonitor src)
        {
            if(src == null)
            {
                // Copy has no meaning without a source, so null stops it before any property is
                // touched.
                throw new ArgumentNullException("Argument src is null.");
            }

            //*** 目次の後ろから処理する(上書きされないようにするため) ****

            // 補正情報
            this.CalibrationHistoryInit = src.CalibrationHistoryInit;
            this.CalibrationHistoryOpen = src.CalibrationHistoryOpen;
            this.CalibrationHistoryShort = src.CalibrationHistoryShort;
            this.CalibrationHistoryLoadCell = src.CalibrationHistoryLoadCell;
            // Readings and their strings are not copied and keep this instance's values. The unit
            // is assigned last, and its setter refreshes the load string only when that value is
            // unknown.
            this.CalibrationHistoryThickness = src.CalibrationHistoryThickness;

            // 単位設定
            this.EUnitWait = src.EUnitWait;
        }
    }
}
